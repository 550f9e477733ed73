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

        /// <summary>The order row's texts: its quantity, its price and its kind (buy / sell, limit / stop).</summary>
        protected override string GetText(LevelItemColumn column)
        {
            if (level == null)
                return string.Empty;
            switch (column)
            {
                case LevelItemColumn.Qty:
                    double size = level.Quantity;
                    if (depthModel != null && depthModel.LotsMode == Positions.LotsMode.Lots && instrument != null && instrument.LotSize > 0)
                        size /= instrument.LotSize;
                    return size.ToString("0.########", System.Globalization.CultureInfo.CurrentCulture);
                case LevelItemColumn.Price:
                    return instrument != null ? instrument.formatPrice(level.Price, true) : level.Price.ToString(System.Globalization.CultureInfo.CurrentCulture);
                case LevelItemColumn.Mp:
                    bool buy = Order != null && Order.GetSide() == 10000;
                    string key = level.IsLimit ? (buy ? "chart.quickTrading.Buy limit" : "chart.quickTrading.Sell limit")
                                               : (buy ? "chart.quickTrading.Buy stop" : "chart.quickTrading.Sell stop");
                    return global::Charting.Localization2.Translate(key);
                default:
                    return string.Empty;
            }
        }
    }
}
