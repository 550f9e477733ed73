namespace Charting
{
    /// <summary>
    /// What the chart panel reads when an alert line is dragged to a new price: the chart's last quote (the last bar
    /// of its main series) and what prices the alert (the chart's instrument and account).
    /// </summary>
    public partial class AdvancedChartControl
    {
        /// <summary>The last bar of the main series; null while the chart has no bars.</summary>
        public Charting3.BaseInterval GetLastQuote()
        {
            var bars = this.GetChartData();
            return bars != null && bars.Count > 0 ? bars.GetInterval(bars.Count - 1) : null;
        }

        /// <summary>The instrument and account whose quote prices an alert of this chart.</summary>
        public ChartPricingOptions GetPricingOptions() => new ChartPricingOptions(this.CurrentInstrument, this.CurrentAccount);
    }

    /// <summary>The instrument and account whose live quote gives an alert's current price.</summary>
    public sealed class ChartPricingOptions
    {
        public ChartPricingOptions(Trading.Orders.IInstrument instrument, com.TalnoNor.Trading.cache.Account account)
        {
            Instrument = instrument;
            Account = account;
        }

        public Trading.Orders.IInstrument Instrument { get; }

        public com.TalnoNor.Trading.cache.Account Account { get; }
    }
}
