namespace Charting
{
    /// <summary>An indicator window under the names the price scale uses.</summary>
    public partial class SubWindow
    {
        /// <summary>The window's scale settings holder (the window itself).</summary>
        public SubWindow ChartWindowSettings => this;
        public ChartWindow Window => this;
        /// <summary>The settings of the series the window's scale shows (the chart's series settings).</summary>
        public CashItemSettings CashItemSeriesSettings => Chart?.CashItemSeriesSettings;
    }
}
