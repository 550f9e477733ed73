namespace BuilderPanels
{
    partial class OrdersPanel
    {
        private IAccountPerformItems currentPerformItems;
    }
}
