namespace BuilderPanels
{
    partial class OrderBookPanel
    {
        private IPerformItems currentPerformItems;
    }
}
