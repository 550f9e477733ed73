using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace AccountPerformanceUi
{
    partial class AccountPerformanceChartControl
    {
        /// <summary>The chart selector under the name a derived chart control reads it by (it removes the Fee chart).</summary>
        protected AdvancedComboBox comboPeriod
        {
            get { return chartSelector; }
        }

        /// <summary>The chart keeps resizing while it has no data (the builder's performance chart turns it on).</summary>
        public bool SupportResizeNoData { get; set; }
    }
}
