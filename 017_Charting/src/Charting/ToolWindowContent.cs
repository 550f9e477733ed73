namespace Charting
{
    /// <summary>
    /// An element a chart window holds for a drawing tool whose points come from a control
    /// (its Model) rather than from clicks: the tool controller asks the window for it before it
    /// completes a tool, and builds the tool once the model has loaded.
    /// </summary>
    public class ToolWindowContent : ChartIndicatorBase
    {
        public Models.ToolControlModel Model { get; set; }
    }
}
