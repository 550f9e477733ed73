/*
 * Hosts a portfolio returns chart inside an application panel and forwards chart state, scaling,
 * data, persisted properties, localization and theme changes to it. The constructor strips the
 * panel's own header, toolbar and border, then creates, docks and adds the chart and routes the
 * chart's settings request to the panel settings screen; Dispose undoes that hook before disposing
 * the chart. Daily, monthly and best/worst returns reach the chart through three SetDailyResults
 * overloads. Of the host callbacks, only ShowScreen acts, and only for simple yes/no message
 * boxes. A second class is a table row with period, return and balance columns, identified by a
 * number taken from a static counter.
 */
using AccountSelection;
using Accounts;
using App.Panels;
using Charting;
using Connection;
using Controls2;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Instruments2;
using ITableItem2;
using OrderEntry2;
using PortfolioCharts;
using PositionPanels;
using Resources;
using RssManagement;
using Screens;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ChartHost = Charting.AdvancedChartControl;
// The chart alert call the visual-trading host gets (the chart panel aliases the same two types).
using AdvancedChartsAlertsOperation = ChartStyles.AlertAction;
using AdvancedChartsAlertsOperationValues = ChartStyles.AlertMoveArgs;
// The returns the chart is given (the returns panel's answers): daily portfolio returns, the assets' monthly
// per-instrument returns and the best / worst months.
using DailyPortfolioResult = global::Connections.PercentResult;
using MonthlyPortfolioResult = global::Connections.TradableRouteResult;
using InstrumentResult = global::Connections.BestWorstResult;
// The returns chart the panel hosts (the chart with the panel's names: 017 PortfolioReturnsChart.PanelNames.cs).
using PortfolioReturnsChart = AdvancedCharts.PortfolioReturnsChart;

namespace App.Portfolio
{

    /// <summary>
    /// Портфельный график
    /// </summary>
    [ScreenName("PortfolioReturnsChartPanel")]
    internal partial class PortfolioReturnsChartPanel : ApplicationPanelBase, IPanelWithChart, VisualTradingController
    {
        /// <summary>
        /// Created in the constructor and never replaced, so every forwarding member below relies
        /// on it being non-null until Dispose.
        /// </summary>
        private PortfolioReturnsChart portfolioReturnsChart;

        /// <summary>
        /// Handlers attach directly to the chart's ReturnsStatisticsVisibleChanged event, so they
        /// fire whenever that chart event is raised, not on every redraw.
        /// </summary>
        public event Action ChartUpdated
        {
            add => portfolioReturnsChart.ReturnsStatisticsVisibleChanged += value;
            remove => portfolioReturnsChart.ReturnsStatisticsVisibleChanged -= value;
        }

        /// <summary>
        /// Forwards subscriptions straight to the chart's own ChartStateChanged event; the panel
        /// keeps no handler list of its own.
        /// </summary>
        public event Action<ChartRange> ChartStateChanged
        {
            add => portfolioReturnsChart.ChartStateChanged += value;
            remove => portfolioReturnsChart.ChartStateChanged -= value;
        }

        public PlacedFrom VisualPlacedFrom => PlacedFrom.PORTFOLIO_MANAGER; // orders from the portfolio management panels

        public bool IsAutoScaled
        {
            get => portfolioReturnsChart.IsAutoScaled;
            set => portfolioReturnsChart.IsAutoScaled = value;
        }
        /// <summary>
        /// Reads and writes the chart's BarStatisticsEnabled flag; it sets no separate scale mode.
        /// </summary>
        public bool IsLogScale
        {
            get => portfolioReturnsChart.BarStatisticsEnabled;
            set => portfolioReturnsChart.BarStatisticsEnabled = value;
        }

        public bool CanZoomOut
        {
            get => portfolioReturnsChart.CanZoomOut;
        }
        
        public ChartRange ChartMode
        {
            get => portfolioReturnsChart.ChartMode;
            set => portfolioReturnsChart.ChartMode = value;
        }

        public override string PanelHeader => Localization2.Translate("panel.PortfolioManagement.ReturnsPanel.Header");

        /// <summary>
        /// Settings are applied before the chart is created so the panel is borderless, headerless
        /// and without toolbar or padding when the chart fills it.
        /// </summary>
        public PortfolioReturnsChartPanel(global::Charting.AppContext app) : base(app)
        {
            TopLevel = false;
            Dock = DockStyle.Fill;
            ShowExpandButton = ShowSettingsButton = false;
            HasHeader = false;
            IsInitialized = false;
            Visible = true;
            IsHideSwitchingMenu = true;
            ShowLotsInAmounts = true;
            SnapshotMode = false;
            HasHeader = false;
            DrawingNameChangingOn = false;
            FormBorderStyle = FormBorderStyle.None;
            ToolBarAllowClosing = false;
            ShowToolBar = false;
            ToolBarAllowMoving = false;
            ToolBarAllowFloating = false;
            ShowToolBar = false;
            SetPanelPadding(new Padding(0));
            
            // Fill docking with zero margin lets the chart take the whole client area left by the
            // zero panel padding set above.
            portfolioReturnsChart = new PortfolioReturnsChart(this, app)
            {
                Margin = new Padding(0),
                Name = "portfolioReturnsChart",
                Dock = DockStyle.Fill
            };
            // Subscribed here and removed in Dispose; a chart settings request opens the panel's
            // own settings screen.
            portfolioReturnsChart.ShowSettings += ShowSettings;

            Controls.Add(portfolioReturnsChart);

            // Built after the chart is added to Controls, once the child control exists.
            BuildPopupMenu(true);
        }

        public override string ToString() => "NAME_PORTFOLIO_MANAGEMENT_RETURNS_CHART_PANEL";

        #region PortfolioReturns
        
        /// <summary>
        /// The three overloads differ only by element type; each passes its list unchanged to the
        /// matching SetData overload on the chart.
        /// </summary>
        internal void SetDailyResults(List<DailyPortfolioResult> dailyPortfolioResults)
        {
            portfolioReturnsChart.SetData(dailyPortfolioResults);
        }

        internal void SetDailyResults(List<MonthlyPortfolioResult> monthlyPorfolioResults)
        {
            portfolioReturnsChart.SetData(monthlyPorfolioResults);

        }

        internal void SetDailyResults(List<InstrumentResult> instrumentResults)
        {
            portfolioReturnsChart.SetData(instrumentResults);
        }

        public void SetNoDataState(NoDataState noDataState)
        {
            portfolioReturnsChart.SetNoDataState(noDataState);
        }

        internal void Refresh2()
        {
            portfolioReturnsChart.Redraw();
        }

        private void ShowSettings()
        {
            PanelSettingsScreen.Show(this, Screens.DefaultPage.Default);
        }

        public void SetLevels(List<double> levels)
        {
            portfolioReturnsChart.SetLevels(levels);
        }

        /// <summary>
        /// Selects the element whose LeftTicks equals the given value exactly, so a value differing
        /// in any tick (for example local versus UTC time) selects nothing.
        /// </summary>
        public void SelectDate(DateTime dateTime)
        {
            // Yields -1 when there is no current series, its cache is null, the cache's b is null,
            // or no element matches.
            int index = portfolioReturnsChart.CurrentSeries?.GetCache()?.b.FindIndex(bi => bi.LeftTicks == dateTime.Ticks) ?? -1;
            if (index != -1)
            {
                // The found position is passed as a double; the four trailing arguments are fixed
                // for this call.
                portfolioReturnsChart.CheckAndSeti1((double)index, false, null, null, false, false);
            }
        }

        #endregion

        #region BasePanel logic

        /// <summary>
        /// Each read starts from the base panel's list and appends the chart's properties, so both
        /// sets are saved together.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList ab = base.Properties;
                ab.AddRange(portfolioReturnsChart.Properties);
                return ab;
            }
            // Assigning only stores the list; restoring goes through callBack, not through this
            // setter.
            set => storedProperties = value;
        }

        /// <summary>
        /// The same list goes first to the base panel and then to the chart, and each picks out
        /// what it needs.
        /// </summary>
        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);

            portfolioReturnsChart.callBack(properties);
        }

        public override void Localize()
        {
            base.Localize();
            (portfolioReturnsChart as ChartHost)?.Localize();
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            (portfolioReturnsChart as ChartHost)?.ThemeChanged();
        }


        /// <summary>
        /// The null check covers disposal before the chart exists; unsubscribing first keeps the
        /// disposed chart from holding a delegate to this panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (portfolioReturnsChart != null)
            {
                portfolioReturnsChart.ShowSettings -= ShowSettings;

                portfolioReturnsChart.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region AdvancedChartHelper

        /// <summary>
        /// Required by the visual-trading interface; orders and alerts from this chart cause no
        /// action here.
        /// </summary>
        public void VisualTrading(OrderTypes.PositionBase parentBaseOrderPosition,
            ChartStyles.VisualTradingAction AdvancedChartTradingOperation,
            ChartStyles.TradingContext AdvancedChartTradingOperationValues = null)
        {
        }

        public void ChartAlerts(InstrumentAlert instrumentAlert,
            AdvancedChartsAlertsOperation alertOperation,
            AdvancedChartsAlertsOperationValues advancedChartAlertsOperationValues = null)
        {
        }

        /// <summary>
        /// Returns null for every screen type; the message box is shown only for MESSAGE_BOX_SIMPLE
        /// outside read-only mode.
        /// </summary>
        public object ShowScreen(global::Charting.ScreenType type, System.Collections.Hashtable parameters)
        {
            if (type == global::Charting.ScreenType.MESSAGE_BOX_SIMPLE && !com.TalnoNor.Trading.util.Utils.IsReadOnlyMode)
            {
                // Passed by reference as the box requires; its value after the call is not used.
                bool showInFuture = false;
                // The parameters table must hold strings under message, caption, yesText and
                // noText and an Action under action; the action runs only when the user picks Yes.
                if (AdvancedMessageBox.ShowWithButtonTexts((string)parameters["message"],
                    (string)parameters["caption"],
                    MessageBoxButtons.YesNo,
                    new List<string>
                    {
                        (string)parameters["yesText"],
                        (string)parameters["noText"]
                    },
                    ref showInFuture,
                    AdvancedMessageBoxIcon.Information,
                    true,
                    false,
                    null,
                    null) == DialogResult.Yes)
                {
                    ((Action)parameters["action"]).Invoke();
                }
            }

            return null;
        }

        public void ProcessAction(int actionType)
        {
            //Do nothing
        }

        /// <summary>
        /// Reports every action type as not allowed, which matches ProcessAction ignoring them.
        /// </summary>
        public bool IsAllowedAction(int actionType)
        {
            return false;
        }

        #endregion
    }

    /// <summary>
    /// Строчка (бар) графика доходности
    /// </summary>
    [ScreenName("PortfolioReturnsItem")]
    internal class PortfolioReturnsItem : TableItemBase, ITableItem
    {
        /// <summary>
        /// Holds the counter value as text, so each row built in the process gets a different ID
        /// such as "1", "2", "3".
        /// </summary>
        public string ItemId => _tableItemID;

        /// <summary>
		/// Конструктор
		/// </summary>
		public PortfolioReturnsItem() : base(null)
        {
            _listeners = new List<IItemListener>();
            // NaN marks an empty value: getColumnLabel returns an empty string for a NaN return or
            // balance.
            _percent = double.NaN;
            _amount = double.NaN;

            // The static counter is shared by all rows and only ever increases.
            tableLastNumber++;
            _tableItemID = tableLastNumber.ToString();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the listener list and ID are set before the
        /// values are stored.
        /// </summary>
        public PortfolioReturnsItem(Account account, DateTime date, double percent, double amount, int period) : this()
        {
            _account = account;
            _date = date;
            _percent = percent;
            _amount = amount;
            _intervalType = period;
        }


        private static int tableLastNumber = 0;
        private readonly String _tableItemID;

        /// <summary>
        /// Column order here (period, return, balance) must match the column indexes used by
        /// getValue, getColumnLabel and the comparing types.
        /// </summary>
        private static readonly ColumnParams[] _columnsDescriptors =        // описатели колонок таблицы
		{
            new ColumnParams("panel.PortfolioManagement.ReturnsPanel.TableItem.Period", 65, ColumnAlignment.Left, false, true, false, false, false, 0d, 30, ColumnAlignment2.Date, true),
            new ColumnParams("panel.PortfolioManagement.ReturnsPanel.TableItem.Return", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Price, true),
            new ColumnParams("panel.PortfolioManagement.ReturnsPanel.TableItem.Balance", 65, ColumnAlignment.Right, false, true, false, false, false, 0d, 30, ColumnAlignment2.Currency, true)
        };

        /// <summary>
        /// One sort type per column in the same order; a column index beyond the third throws when
        /// indexed.
        /// </summary>
        private static readonly QuickTableComparingType[] _columnsComparingTypes = { QuickTableComparingType.DATE, QuickTableComparingType.NUMBER, QuickTableComparingType.NUMBER };

        private readonly List<IItemListener> _listeners;

        #region Values

        private Account _account;
        private DateTime _date;
        private Double _percent;
        private Double _amount;
        private int _intervalType;

        #endregion

        /// <summary>The row's date and its return (the percent column), as the returns panel reads the selected rows.</summary>
        public DateTime Date => _date;

        public double ReturnValue => _percent;

        public int ColumnCount()
        {
            return _columnsDescriptors.Length;
        }

        public ColumnParams GetColumnParams(int i)
        {
            return _columnsDescriptors[i];
        }

        /// <summary>
        /// Column 0 gives the stored date converted to local time by the application settings; any
        /// column outside 0–2 yields null.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return global::Charting.AppContext.Instance.GetSettings().ToLocalTime(_date, UserSession.Current.DCache);
                case 1:
                    return _percent;
                case 2:
                    return _amount;
            }
            return null;
        }


        /// <summary>
        /// Gets the raw value through getValue, so the date label is built from the local-time
        /// value, not the stored one.
        /// </summary>
        public string getColumnLabel(int column, out Object value)
        {
            value = getValue(column);

            switch (column)
            {
                case 0:
                    {
                        var ab = (DateTime)value;
                        // An interval of 1440 gives the short date, 43200 gives month and
                        // four-digit year joined by the current culture's date separator, and any
                        // other value gives the full default date and time text.
                        switch (_intervalType)
                        {
                            case 1440:
                                return ab.ToShortDateString();
                            case 43200:
                                return ab.ToString("MM" + System.Globalization.DateTimeFormatInfo.CurrentInfo.DateSeparator + "yyyy");
                        }
                        return ab.ToString();
                    }
                case 1:
                    {
                        // A NaN return falls through to the empty string at the end.
                        if (!double.IsNaN(_percent))
                        {
                            return PositionItem.FormatPercent(_percent);
                        }
                        break;
                    }
                case 2:
                    {
                        if (!double.IsNaN(_amount))
                        {
                            // The balance uses the account's default asset formatting when
                            // present; otherwise the raw number is followed directly by the
                            // account currency with no space.
                            if (_account.assetBalanceDefault != null)
                            {
                                return _account.assetBalanceDefault.formatPrice(_amount);
                            }
                            else
                            {
                                return string.Format("{0}{1}", _amount, _account.Currency);
                            }
                        }
                        break;
                    }
            }

            return string.Empty;
        }

        /// <summary>
        /// Adding a listener that is already registered changes nothing, so each listener appears
        /// at most once.
        /// </summary>
        public void addItemListener(IItemListener listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void removeItemListener(IItemListener listener)
        {
            if (_listeners.Contains(listener))
            {
                _listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Looks up the sort type by column index in the fixed comparing-types array.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return _columnsComparingTypes[columnIndex];
        }
    }
}
