namespace TradingIdeas2
{
    partial class TradingIdeaAdvancedOrderEntry
    {
        /// <summary>The entry's quantity control, which also holds the quantity type (lots or units) the amount is entered in.</summary>
        private OrderEntry2.QuantityControl quantityTypeControl => lotsInput;
    }
}
