namespace AppPaths
{
    public static partial class PlacementInfo
    {
        /// <summary>
        /// The side of an order (10000 buy, 10001 sell) as an order summary writes it ("Buy", "Sell").
        /// </summary>
        public static string Describe(int side)
        {
            return global::Charting.ActiveTradeManager.GetOrderSideName(side);
        }
    }
}
