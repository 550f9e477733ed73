/*
 * Chart panel that shows volume at price for the current instrument. The constructor applies the
 * theme, limits chart data subscriptions, hides toolbar items, sets info bar defaults, adds a
 * Level2 indicator configured from a fixed parameter list, then adds a VolumeAtPrice drawing and
 * switches to a cloned series and a new period through chart commands. Properties hides crosshair
 * settings and three named options from the base property list, and ForbiddenButtons adds seven
 * buttons to those the base forbids. SubscribeDataCallbacks keeps eleven action kinds, gives the
 * alert-changed kind a list of data types and clears every other kind.
 */
using AppSettings;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using CoreTypes;
using Localization;
using Orders2;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WidgetKit;
using static Panels.AdvancedChartPanel2;

namespace Panels
{
    [ControlName("VolumeAtPricePanel")]
    public class VolumeAtPricePanel : AdvancedChartPanel2
    {
        /// <summary>
        /// Subscriptions, toolbar and info bar defaults are set before the indicator and commands
        /// run, so the chart is already configured when the series and period change.
        /// </summary>
        public VolumeAtPricePanel(AppContext2.AppContext application) : base(application, false, PanelKind.Default)
        {
            ThemeChanged();

            SubscribeDataCallbacks();
            SetDefaultToolbarButtons();
            SetDefaultProperties();

            // The indicator is added to the chart first and only then given its parameters from
            // GetProperties through callBack.
            InputVariableHelper level2 = IndicatorFactory.CreateIndicator("Level2", FeatureFlags.FunctionAccess);
            ChartControl.AddIndicator(level2, false, true, false);
            level2.callBack(GetProperties());

            OrderEntryVisible = false;
            IsLayoutLocked = false;
            mayShowTimeline = false;
            timeline.Visible = false;

            // The series is cloned so the time frame is set on a copy before ChangeSeries applies
            // it, leaving the chart's current series object unchanged.
            ChartControl.CommandTarget.ExecuteCommand(new ChartCommand(ChartCommandType.AddDrawing), AdvancedChartDrawingType.VolumeAtPrice);
            ChartSeries sc = ChartControl.SeriesSettings.GetCurrentSeries().Clone() as ChartSeries;
            sc.SetTimeFrame(100930);
            PeriodDesc period = new PeriodDesc(1, 1440);
            ChartControl.CommandTarget.ExecuteCommand(new ChartCommand(ChartCommandType.ChangeSeries), sc);
            ChartControl.CommandTarget.ExecuteCommand(new ChartCommand(ChartCommandType.ChangePeriod), period);

            ChartControl.Header.AutoScroll = true;
            ChartControl.Panel.Visible = true;
            ChartControl.Panel.AutoPanEnabled(true);
            ChartControl.Panel.AutoScaleEnabled(true);
            ChartControl.Panel.MarginEnabled(true);
            // One transparent pen serves both the border and the separator, and one transparent
            // brush both backgrounds, so the chart area shows no frame or fill of its own.
            ChartControl.ChartArea.BorderPen = ChartControl.ChartArea.ChartSeparator = new Pen(Color.Transparent);
            SolidBrush transparentBrush = new SolidBrush(Color.Transparent);
            ChartControl.ChartArea.SetBackBrush(transparentBrush);
            ChartControl.ChartArea.SetUserBackgroundBrush(transparentBrush);
            ChartControl.ChartArea.SetDraw3DBorders(false);
        }

        /// <summary>
        /// Returns a resource key rather than translated text; PanelHeader supplies the translated
        /// title.
        /// </summary>
        public override string ToString() => "NAME_VOLUME_AT_PRICE_PANEL";

        public override string PanelHeader
        {
            get => Localizer.Translate("panel.VolumeAtPrice");
        }

        /// <summary>
        /// Extends rather than replaces the base list, so buttons the base forbids stay forbidden.
        /// </summary>
        protected override List<AdvancedChartToolbarButtonsType> ForbiddenButtons
        {
            get
            {
                List<AdvancedChartToolbarButtonsType> result = base.ForbiddenButtons;
                result.AddRange(new List<AdvancedChartToolbarButtonsType> {
                    AdvancedChartToolbarButtonsType.Overlay,
                    AdvancedChartToolbarButtonsType.drawing,
                    AdvancedChartToolbarButtonsType.tools,
                    AdvancedChartToolbarButtonsType.objectManager,
                    AdvancedChartToolbarButtonsType.AnalyseTools,
                    AdvancedChartToolbarButtonsType.mouseTrade,
                    AdvancedChartToolbarButtonsType.oe});
                return result;
            }
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;

                // Matching is exact, so this separator group text must equal the SeparatorGroup of
                // the crosshair items for them to be removed.
                string sg = $"#-2#{Localizer.Translate("property.SeparatorGroup.CrossHair")}";

                // Matches are gathered first because removing from the ArrayList while OfType is
                // enumerating it would throw InvalidOperationException.
                List<DynProperty> toDelProperties = new List<DynProperty>();

                foreach (DynProperty item in properties.OfType<DynProperty>())
                {
                    if (item.SeparatorGroup == sg ||
                        item.Name == "property.ChartDrawingToolsToolBar" ||
                        item.Name == "property.TimelinePreview" ||
                        item.Name == "property.ShowAlerts")
                    {
                        toDelProperties.Add(item);
                    }
                }

                foreach (DynProperty item in toDelProperties)
                {
                    properties.Remove(item);
                }

                return properties;
            }
            set => base.Properties = value;
        }

        /// <summary>
        /// Sets the info bar to show horizontal volume profiles with lot-based volumes, all line
        /// types and fixed RGB colors for lines, levels, background and profile.
        /// </summary>
        private void SetDefaultProperties()
        {
            ChartControl.SetBarsInOneCell(true);
            ChartControl.BarsDock = System.Windows.Forms.DockStyle.Left;
            ChartControl.InfoBar.Visible = true;
            ChartControl.InfoBar.Size = 60;
            ChartControl.InfoBar.SetVolumeMode(VolumeMode.AccountLot);
            ChartControl.InfoBar.SetVolUnits(0.0);
            ChartControl.InfoBar.ShowData = true;
            ChartControl.InfoBar.SetLineType(LineType.all);
            ChartControl.InfoBar.CalculatePOCType = CalculatePOCType.RightLeft;
            ChartControl.InfoBar.SetLevelBackStyle(PaintStyle.complete);
            ChartControl.InfoBar.SetDrawMode(VolumeProfileRenderer.PaintMode.horizontal);
            ChartControl.InfoBar.SetLineColor(Color.FromArgb(16, 204, 102));
            ChartControl.InfoBar.SetLevelColor(Color.FromArgb(255, 51, 51));
            ChartControl.InfoBar.SetBackColor(Color.FromArgb(0, 115, 75));
            ChartControl.InfoBar.SetProfileColor(Color.FromArgb(234, 234, 234));
        }

        private void SetDefaultToolbarButtons()
        {
            // Hides the price scale pane and right filler in the header and resets any media
            // format button to the default format; other header items are left as they are.
            foreach (ChartWidget item in ChartControl.Header.Items)
            {
                if (item is PriceScalePane ||
                    item is HeaderToolbarRightFill)
                {
                    item.Visible = false;
                }
                if (item is ChartMediaFormatButton ca)
                {
                    ca.SetFormat(MediaFormat.Default);
                }
            }

            // BackBtn is reached through INavigationButtons, while the other navigation buttons
            // are set directly on the chart control.
            ChartControl.Toolbars.ToolbarPro.Visible = false;
            ((INavigationButtons)ChartControl).BackBtn.Visible = false;
            ChartControl.LastBtn.Visible = false;
            ChartControl.NextBtn.Visible = false;
            ChartControl.ToolToolBar.Visible = false;
            ChartControl.GetAnalyseToolToolbar().Visible = false;
            ChartControl.MouseTradingToolbar.Visible = false;
        }

        /// <summary>
        /// Kinds in subscribeEvents are skipped and keep their existing table entries.
        /// </summary>
        private void SubscribeDataCallbacks()
        {
            HashSet<ChartActionKind> subscribeEvents = new HashSet<ChartActionKind>
            {
                ChartActionKind.CHART_IADVANCEDCHARTVALUE,
                ChartActionKind.CHART_STATE,
                ChartActionKind.CHART_INSTRUMENTDESCRIPTION,
                ChartActionKind.CHART_PERIOD,
                ChartActionKind.CHART_TICKS,
                ChartActionKind.CHART_MINUTES,
                ChartActionKind.CHART_DAYS,
                ChartActionKind.CHART_MONTH,
                ChartActionKind.ACCOUNT_ACCOUNTVALUE,
                ChartActionKind.CHART_CORRECTHISTORY,
                ChartActionKind.COLOR_SKIN
            };

            HashSet<DataSubscribeType> silentSubscribeEvents = new HashSet<DataSubscribeType>
            {
                DataSubscribeType.INSTR_CURRENCY,
                DataSubscribeType.INSTR_CORRECT_QUANTITY,
                DataSubscribeType.INSTR_BASE_INFORMATION,
                DataSubscribeType.INSTR_PRICE_DISPLAY_FORMAT
            };
            // Walks every ChartActionKind, so a kind added to the enum later is cleared unless it
            // is placed in subscribeEvents.
            foreach (ChartActionKind item in Enum.GetValues(typeof(ChartActionKind)))
            {
                if (!subscribeEvents.Contains(item))
                {
                    // This kind gets a list of every DataSubscribeType except the four in
                    // silentSubscribeEvents; e.g. INSTR_CURRENCY is left out while all other types
                    // are put in the list.
                    if (item == ChartActionKind.HISTORY_FINANCIAL_INSTRUMENT_ALERT_CHANGED)
                    {
                        List<DataSubscribeType> listUnsubscribedTypes = new List<DataSubscribeType>();
                        foreach (DataSubscribeType itemDataSubscribeType in Enum.GetValues(typeof(DataSubscribeType)))
                        {
                            if (!silentSubscribeEvents.Contains(itemDataSubscribeType))
                            {
                                listUnsubscribedTypes.Add(itemDataSubscribeType);
                            }
                        }
                        ChartControl.SubscribeTable[ChartActionKind.HISTORY_FINANCIAL_INSTRUMENT_ALERT_CHANGED] = new ArrayList(listUnsubscribedTypes);
                    }
                    else
                    {
                        // Every other kind outside subscribeEvents has its table entry set to
                        // null.
                        ChartControl.SubscribeTable[item] = null;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new list on each call with four indicator parameters, each given a name, a
        /// default value, a numeric code and a group, in the form Level2 receives through callBack.
        /// </summary>
        private ArrayList GetProperties() =>
            new ArrayList
            {
                new DynProperty("#Bars height (Window's width %) ", 36, 0, "property.Parameters"),
                new DynProperty("#Depth", 50, 0, "property.Parameters"),
                new DynProperty("#Display quantity in lots", false, 4, "property.Parameters"),
                new DynProperty("Visible 1", false, 4, "Line #1 properties")
            };
    }
}
