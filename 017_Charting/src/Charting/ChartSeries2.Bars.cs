namespace Charting
{
    public partial class ChartSeries2
    {
        /// <summary>How the series' values are drawn (the bar snap converts the bars' prices the same way).</summary>
        public SeriesValueFormat RealConFormat => new SeriesValueFormat(this);

        /// <summary>The series' bars in time order: its bar store's intervals (the seasonality's name).</summary>
        public System.Collections.Generic.List<Charting3.BaseInterval> List => CashItem?.b;

        /// <summary>When the loaded history begins: the first bar's open time (MinValue with no bars).</summary>
        public System.DateTime StartTime => CashItem != null && CashItem.Count > 0 ? new System.DateTime(CashItem.GetOpenTime(0)) : System.DateTime.MinValue;

        /// <summary>When the loaded history ends: the last bar's close time (MinValue with no bars).</summary>
        public System.DateTime EndTime => CashItem != null && CashItem.Count > 0 ? new System.DateTime(CashItem.GetCloseTime(CashItem.Count - 1)) : System.DateTime.MinValue;
    }
}
