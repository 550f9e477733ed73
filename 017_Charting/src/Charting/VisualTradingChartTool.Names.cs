namespace Charting
{
    /// <summary>
    /// The back tester hands its own trade source (a subclass of OrderEntryControl) to a chart's
    /// trading lines and reads it back under these names (= the OrderEntry setter / getter).
    /// </summary>
    public partial class VisualTradingChartTool
    {
        public void SetRenderer(OrderEntryControl source) { this.OrderEntry = source; }
    }
}
