namespace App.Tables
{
    /// <summary>
    /// A working-order row of the depth grid: one of the account's orders at a book price (a limit or a
    /// stop order, as its level says), shown among the quote levels; clicking it cancels that order.
    /// </summary>
    public class OrderLevelItem : BaseLevelItem
    {
        private readonly global::Trading.Orders.IInstrument instrument;
        private readonly Scalper.PriceLevelInfo level;
        private readonly int priceLevelIndex;
        private readonly Positions.DepthModel depthModel;

        public OrderLevelItem(global::Trading.Orders.IInstrument instrument, Scalper.PriceLevelInfo level, int priceLevelIndex, Positions.DepthModel depthModel)
        {
            this.instrument = instrument;
            this.level = level;
            this.priceLevelIndex = priceLevelIndex;
            this.depthModel = depthModel;
        }

        public Scalper.PriceLevelInfo Level => level;

        /// <summary>The order the row shows (the level holds one order per row).</summary>
        public OrderTypes.ProtectiveOrder Order => level?.Orders != null && level.Orders.Count > 0 ? level.Orders[0] : null;
    }
}
