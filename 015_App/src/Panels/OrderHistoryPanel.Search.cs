namespace Panels
{
    public partial class OrderHistoryPanel
    {
        /// <summary>The date-range and filter bar over the order history (made in the panel's setup).</summary>
        private OrderEntry2.NewTradeSelector searchControl;
    }
}
