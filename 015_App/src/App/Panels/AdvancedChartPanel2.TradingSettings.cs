namespace App.Panels
{
    /// <summary>
    /// The chart's trading settings (what an order placed from the chart takes when it does not bring its own):
    /// the current values of the chart's order entry (its order builder): order type, time in force, expiry, and
    /// the quantity as a default quantity in units (the entry's lots times the lot size while quantities are not
    /// shown in lots; the place that reads it divides by the lot size then).
    /// </summary>
    partial class AdvancedChartPanel2
    {
        private ChartTradingSettings tradingSettings => new ChartTradingSettings(_orderEntry.OrderEntryState, Instrument);

        private sealed class ChartTradingSettings
        {
            private readonly global::Trading.Orders.OrderBuilder entry;
            private readonly global::Trading.Orders.IInstrument instrument;

            public ChartTradingSettings(global::Trading.Orders.OrderBuilder entry, global::Trading.Orders.IInstrument instrument)
            {
                this.entry = entry;
                this.instrument = instrument;
            }

            public int OrderType => entry.OrderType;

            public int TimeInForce => entry.TimeInForce;

            public System.DateTime ExpirationDate => entry.ExpireDate;

            public decimal DefaultQuantity
            {
                get
                {
                    decimal lots = (decimal)entry.Quantity;
                    bool inLots = global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots;
                    return inLots || instrument == null ? lots : lots * (decimal)instrument.LotSize;
                }
            }
        }
    }
}
