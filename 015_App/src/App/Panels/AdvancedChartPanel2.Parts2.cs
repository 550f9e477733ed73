using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace App.Panels
{
    /// <summary>
    /// The tool strip's controls and the panel's parts under the names the other pieces give them: the handlers and
    /// the calls tell which control is meant (the account lookup's list-changed handler reads accountComboBox, the
    /// drawing style combo's handler reads imperialComboBox, the range combo's handler imperialComboBox2, the template
    /// button's uncheck reads chartTemplateToolstripBtn ...).
    /// </summary>
    partial class AdvancedChartPanel2
    {

        /// <summary>The time frame selector of the tool strip (populate shows the chart's time frame in it).</summary>
        private TimeFrameSelectorOfChart timeFrameToolStripMenu { get { return styleControl != null ? new TimeFrameSelectorOfChart(styleControl) : null; } }

        /// <summary>
        /// The time frame selector as populate hands it the chart's time frame: the chart holds a plain selection
        /// (Charting3.TimeFrameInfo), the selector a Parties.TimeFrame, which is made with the selection's period,
        /// history type, mode, spread plan and main-session switch when the selection is not one already.
        /// </summary>
        private sealed class TimeFrameSelectorOfChart
        {
            private readonly global::OrderEntry2.TimeFrameSelector selector;

            public TimeFrameSelectorOfChart(global::OrderEntry2.TimeFrameSelector selector) { this.selector = selector; }

            public global::Charting3.TimeFrameInfo SelectedTimeFrame
            {
                get { return selector.SelectedTimeFrame; }
                set
                {
                    selector.SelectedTimeFrame = value as global::Parties.TimeFrame
                        ?? (value == null ? null : new global::Parties.TimeFrame(value.Period, value.HistoryType, value.Mode, value.Plan, value.OnlyMainSession) { DisplayOrder = value.DisplayOrder });
                }
            }
        }

        /// <summary>The layout is ready once the layout piece made the container around the chart.</summary>
        private bool isLayoutReady { get { return customToolStripContainer1 != null; } }

        /// <summary>The server allows the chart's time-and-sales function.</summary>
        private bool isTimeSalesAvailable
        {
            get { return global::Charting.UserSession.Current != null && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_TIME_AND_SALES"); }
        }

        /// <summary>The symbol the panel last took from a linked panel.</summary>
        private string linkedSymbol;
    }
}
