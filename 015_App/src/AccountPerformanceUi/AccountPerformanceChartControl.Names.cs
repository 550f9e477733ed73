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
    }
}
