namespace RssManagement
{
    /// <summary>
    /// A panel of the script IDE that shows one strategy run (its positions, orders, trades, log, performance):
    /// applying an optimizer result or switching runs hands every such panel the run's performance items.
    /// </summary>
    public interface IPanel
    {
        Indicators.IScriptRuntime CurrentPerformItems { get; set; }
    }
}
