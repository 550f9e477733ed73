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
        /// <summary>The account lookup (.2 makes it) under the account pieces' names.</summary>
        private global::AccountLookup.AccountLookup2 accountComboBox { get { return accountLookup; } }
        private global::AccountLookup.AccountLookup2 accountSelector { get { return accountLookup; } }

        /// <summary>The symbol lookup (.2 makes it) under the symbol pieces' names: the selector the symbols are put in,
        /// the search box typed characters go to, the box showing the instrument's name, the chart's symbol field.</summary>
        private global::AccountLookup.AdvancedSymbolLookup symbolSelector { get { return symbolLookup; } }
        private global::AccountLookup.AdvancedSymbolLookup instrumentSearchBox { get { return symbolLookup; } }
        private global::AccountLookup.AdvancedSymbolLookup instrumentTextBox { get { return symbolLookup; } }
        private global::AccountLookup.AdvancedSymbolLookup chartSymbol { get { return symbolLookup; } }
        /// <summary>The lookup the panel focuses (jbInit sets it to the symbol lookup it made).</summary>
        private global::AccountLookup.AdvancedSymbolLookup LookupControl { get { return symbolLookup; } set { symbolLookup = value; } }

        /// <summary>The template list button (its menu unchecks it when it closes).</summary>
        private AdvancedButton chartTemplateToolstripBtn { get { return templateListButton; } }

        /// <summary>The drawing style combo (its handler reads the drawing type) and the range combo.</summary>
        private AdvancedComboBox imperialComboBox { get { return drawingStyleCombobox; } }
        private AdvancedComboBox imperialComboBox2 { get { return styleTypeCombobox; } }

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

        /// <summary>The analysis tools menu under the command piece's name.</summary>
        private AnalyseToolsMenu analyseToolsPanel { get { return toolboxPanel; } }

        /// <summary>The container around the chart (its content panel holds the chart and the editors laid over it).</summary>
        private ToolStripContainer chartContainer { get { return customToolStripContainer1; } }
        private ToolStripContainer _chartContainer { get { return customToolStripContainer1; } }

        /// <summary>The session context the side panels are made for (the base's application).</summary>
        private Core2.AppContext PanelContext { get { return application; } }

        /// <summary>The side panels' width: the splitter position the panel starts with.</summary>
        private int sidePanelWidth { get { return splitterPosition; } }

        /// <summary>The layout is ready once the layout piece made the container around the chart.</summary>
        private bool isLayoutReady { get { return customToolStripContainer1 != null; } }

        /// <summary>The server allows the chart's time-and-sales function.</summary>
        private bool isTimeSalesAvailable
        {
            get { return global::FeatureToggles.FeatureFlags != null && global::FeatureToggles.FeatureFlags.IsEnabled("FUNCTION_CHART_TIME_AND_SALES"); }
        }

        /// <summary>The side panels under the settings pieces' names: the saved "allPricePanel" settings go to the
        /// all-prices panel (the panel's settings control), the "tsPanel" ones to the time-and-sales panel (its secondary panel).</summary>
        private AllPricePanel chartSettingsControl { get { return allPricePanel; } }
        private global::Positions.TimeSalesPanel secondaryPanel { get { return timeSalesPanel; } }

        /// <summary>The symbol the panel last took from a linked panel.</summary>
        private string linkedSymbol;
    }
}
