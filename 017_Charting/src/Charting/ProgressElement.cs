namespace Charting
{
    /// <summary>
    /// The back test's progress overlay under the name the back tester's panel gives it
    /// (Charting.ProgressElement): the chart's BackTestProgressPanel, its SetProgress being
    /// SetProgressInfo.
    /// </summary>
    public class ProgressElement : BackTestProgressPanel
    {
        public ProgressElement(AdvancedChartControl chart) : base(chart)
        {
        }
    }
}
