/*
 * Embedded, borderless chart panel with most chart features turned off. The constructor docks the
 * panel to fill its host, disables risk management, templates, linking and the bar, clears a fixed
 * set of chart subscription entries and adds a volume handler to the chart header.
 * ForbiddenButtons supplies its own list of toolbar buttons to hide instead of extending the base
 * list.
 */
using AppSettings;
using System.Collections.Generic;
using System.Windows.Forms;
using WidgetKit;
using static Panels.AdvancedChartPanel2;

namespace Panels
{
    [ControlName("TradingCentralChartPanel")]
    public partial class TradingCentralChartPanel : AdvancedChartPanel2
    {
        public TradingCentralChartPanel(AppContext2.AppContext application, bool isSatelite) : base(application, isSatelite, PanelKind.Default)
        {
            // TopLevel must be false for the form to be hosted inside another control rather than
            // shown as its own window.
            TopLevel = false;
            currentRedraw = false;
            Dock = DockStyle.Fill;
            resizeToolbarButtons = true;
            FormBorderStyle = FormBorderStyle.None;
            mayShowRiskManagement = false;
            mayShowTemplate = false;
            SupportsLinking = false;
            mayShowBar = false;
            panelFlags = PanelFlags.None;
            SetPanelPadding(Padding.Empty);

            // ChartControl is used only after the base constructor has run, so all chart tweaks
            // come after the panel-level flags.
            ChartControl.exitSuite = null;

            ChartControl.NextBtn.Disabled = true;
            ChartControl.ScaleSettings.DisplayRightScaleZero = false;
            // Each listed action kind has its table entry set to null; kinds not listed keep
            // whatever the base constructor put there.
            ChartControl.SubscribeTable[ChartActionKind.CHART_IADVANCEDCHARTVALUE] = null;
            ChartControl.SubscribeTable[ChartActionKind.INSTR_CLASS_FLAGS] = null;
            ChartControl.SubscribeTable[ChartActionKind.INSTR_LEVERAGE] = null;
            ChartControl.SubscribeTable[ChartActionKind.INSTR_CORRECT_QUANTITY] = null;
            ChartControl.SubscribeTable[ChartActionKind.INSTR_BASE_INFORMATION] = null;
            ChartControl.SubscribeTable[ChartActionKind.INSTR_PRICE_DISPLAY_FORMAT] = null;
            ChartControl.SubscribeTable[ChartActionKind.INSTR_CURRENCY] = null;
            ChartControl.SubscribeTable[ChartActionKind.CHART_ORDERS] = null;
            ChartControl.SubscribeTable[ChartActionKind.CHART_POSITIONS] = null;
            ChartControl.SubscribeTable[ChartActionKind.CHART_PERIOD] = null;
            ChartControl.SubscribeTable[ChartActionKind.HISTORY_FINANCIAL_INSTRUMENT_ALERT_CHANGED] = null;

            // The handler is given the chart control and then placed in the chart header's item
            // list.
            centralChartHandler = new DragableVolumeControl(ChartControl);
            ChartControl.Header.Items.Add(centralChartHandler);
        }

        /// <summary>
        /// Builds a fresh list on each call and ignores base.ForbiddenButtons, so only these ten
        /// buttons are forbidden for this panel.
        /// </summary>
        protected override List<AdvancedChartToolbarButtonsType> ForbiddenButtons
        {
            get
            {
                return new List<AdvancedChartToolbarButtonsType> {
                    AdvancedChartToolbarButtonsType.AccountLookup,
                    AdvancedChartToolbarButtonsType.drawing,
                    AdvancedChartToolbarButtonsType.lastDateSelector,
                    AdvancedChartToolbarButtonsType.Lookup,
                    AdvancedChartToolbarButtonsType.mouseTrade,
                    AdvancedChartToolbarButtonsType.oe,
                    AdvancedChartToolbarButtonsType.range,
                    AdvancedChartToolbarButtonsType.templateList,
                    AdvancedChartToolbarButtonsType.TFS,
                    AdvancedChartToolbarButtonsType.Overlay
                };
            }
        }
    }
}
