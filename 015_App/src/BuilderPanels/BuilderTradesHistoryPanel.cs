/*
 * Lists the trade executions of the current script runtime in a table and lets the user jump from
 * a trade to its marker on the back tester chart. Assigning CurrentPerformItems moves the
 * TradeMessageEvent handler and starts PopulateAsync. populate and the event handler both insert
 * rows under rowsLock, so a bulk fill and a live trade never add rows at the same time. View on
 * chart, reached from the menu or a double click, raises ViewOnChartRequested in TSL mode.
 * Otherwise it switches the back tester's instrument selector to the trade's instrument and then
 * calls ViewTradeOnChart.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ITrade = Trading.Orders.TradeExecution;

namespace BuilderPanels;

[Controls2.ScreenName("BuilderTradesHistoryPanel")]
public partial class
BuilderTradesHistoryPanel : App.Panels.ApplicationPanelBase
,RssManagement.IPanel
{
    public Indicators.IScriptRuntime CurrentPerformItems
    {
        get { return performItems; }
        set
        {
            try
            {
                if (performItems != null)
                {
                    performItems.TradeMessageEvent -= new Indicators.TradeMessageEventHandler(OnTradeMessage);
                }
                // Here the handler is attached before PopulateAsync is started, and rowsLock keeps
                // its inserts apart from the fill's.
                this.performItems = value;
                if (performItems != null)
                {
                    performItems.TradeMessageEvent += new Indicators.TradeMessageEventHandler(OnTradeMessage);
                }
                PopulateAsync();
            }
            catch
            {
            }
        }
    }
    public BuilderTradesHistoryPanel(
                     Charting.AppContext app)
        : base(app)
    {
        // The lock object is created before jbInit and before any runtime can be assigned, so both
        // users of rowsLock find it set.
        rowsLock = new object();

        IsSymbolInfoEnabled = true;
        CurVisible = PanelViewMode.Internal;
        jbInit();

        Localize();
        HelpTopic = "BuilderTradesHistoryPanel.helpIndex";
        IsColumnManagerAvailable = false;
        CanDelete = false;
        CanError = false;
        ThemeChanged();
    }

    public override void populate()
    {
        base.populate();
        // Clearing comes first, so a null runtime, a null message list or a null account all leave
        // an empty table.
        PositionStore.ResetRows();
        if (performItems == null)
        {
            return;
        }

        {
            BacktestResult cachez = this.performItems as BacktestResult;
            bool usecachez = false;

            // For a BacktestResult not fully loaded, IsFullyLoaded is true only while
            // TradeMessages is read and is then set back to false.
            if (cachez != null && !cachez.IsFullyLoaded)
            {
                ((BacktestResult)this.performItems).IsFullyLoaded = true;
                usecachez = true;
            }

            List<com.TalnoNor.Trading.message.TradeMessage> mlis = performItems.TradeMessages;

            if (usecachez)
            {
                ((BacktestResult)this.performItems).IsFullyLoaded = false;
            }

            // The account's DataCache is needed to build each TradeExecution, so without an
            // account no rows are added.
            var account = this.performItems.AccountValueProperty;

            if (mlis == null || account == null)
            {
                return;
            }
            lock (rowsLock)
            {

                PositionStore.IsLiveUpdating = true;
                for (int i = 0; i < mlis.Count; i++)
                {
                    // Each message is wrapped in a TradeExecution bound to the account's data
                    // cache, then in a TradeRow.
                    PositionStore.GetOrCreateRow(new Accounts.TradeRow(Charting.AppContext.Instance.GetSettings(), new ITrade(account.DataCache, mlis[i])));
                }
                PositionStore.IsLiveUpdating = false;
                PositionStore.RequestRepaint();
            }
        }
    }

    public override string ToString()
    {
        if (!isTslMode)
        {
            return "BUILDERTRADESPANEL";
        }
        else
        {
            return "TSL_TRADESPANEL";
        }
    }
    public override void Localize()
    {
        base.Localize();
        if (clearMenuItem != null)
        {
            clearMenuItem.Text = Charting.Localization2.Translate("builder.tradesPanel.menu.clear");
        }
    }

    public override void jbInit()
    {
        PositionStore = new QuickTableControls.QuickTable();
        PositionStore.BindTable(new Accounts.TradeRow(Charting.AppContext.Instance.GetSettings(), null), this);
        PositionStore.AmountText = new QuickTableControls.QuickTable.AmountTextHandler(SetAmountText);
        PositionStore.PopupMenu = PopupMenu;
        PositionStore.RowDoubleClicked += new QuickTableControls.GridRowEventHandler(OnRowDoubleClicked);
        PositionStore.Dock = System.Windows.Forms.DockStyle.Fill;
        PositionStore.FullRowSelect = true;
        PositionStore.ShowFilterRow = false;
        // The row cap applies only when the localizer knows the rowlimit key; the table then runs
        // in LIMITED mode with at most 10000 rows.
        if (Localization.Localizer.HasKey("property.orders.rowlimit"))
        {
            PositionStore.Mode = QuickTableControls.QuickTableMode.LIMITED;
            PositionStore.MaxRowCount = 10000;
        }
        this.Controls.Add(PositionStore);

        // Three columns are hidden by index, so these numbers depend on TradeRow's column order.
        PositionStore.tableColumns[14].Hidden = true;
        PositionStore.tableColumns[16].Hidden = true;
        PositionStore.tableColumns[18].Hidden = true;

        clearMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("builder.tradesPanel.menu.clear"));
        clearMenuItem.Click += new EventHandler(OnClearClick);
        PopupMenu.Items.Add(clearMenuItem);
        viewOnChartMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("Panels.BackTester.viewOnChart"));
        viewOnChartMenuItem.Click += new EventHandler(OnViewOnChartClick);
        viewOnChartMenuItem.Name = "Panels.BackTester.viewOnChart";
        // Name and Tag both hold the translation key.
        viewOnChartMenuItem.Tag = "Panels.BackTester.viewOnChart";
        PopupMenu.Items.Add(viewOnChartMenuItem);
        BuildPopupMenu(false);
        HelpTopic = "outputPanel.helpIndex";
        IsUndockable = false;

        ProcessHotkeysMenu();

        InitializeSearchControl(null, null);
    }

    private void OnClearClick(object sender, System.EventArgs e)
    {
        if (PositionStore != null)
        {
            PositionStore.ResetRows();
        }
    }

    public override string PanelHeader
    {
        get { return Charting.Localization2.Translate("builder.tradesPanel"); }
    }

    public override void destroy()
    {
        // Going through the setter detaches TradeMessageEvent and repopulates with a null runtime,
        // which leaves the table empty.
        CurrentPerformItems = null;
        base.destroy();
    }

    public override void RecalculateTotal()
    {
        base.RecalculateTotal();

    }
    public override void preparePopup()
    {
        base.preparePopup();

        clearMenuItem.Enabled = PositionStore != null && PositionStore.Rows.Count > 0;
        if (viewOnChartMenuItem != null && PositionStore != null)
        {
            bool stopJumping = Charting.AppContext.Instance != null && Charting.AppContext.Instance.stopFormatChart;
            // The item is enabled with a selection and either TSL mode, or a selected trade on the
            // chart's instrument while stopFormatChart is off; for example, outside TSL mode a
            // selected trade on another instrument leaves it disabled.
            viewOnChartMenuItem.Enabled = PositionStore.SelectedRows.Count > 0 && ((IsSelectedTradeOnChart() && !stopJumping) || isTslMode);
        }
    }

    /// <summary>
    /// Only the first selected row is checked, and a non-trade row or a missing back tester panel
    /// gives false; the comparison uses chart.Instrument, while the click handler compares against
    /// the chart control's CurrentInstrument.
    /// </summary>
    private bool IsSelectedTradeOnChart()
    {
        if (PositionStore.SelectedRows.Count == 0)
        {
            return false;
        }

        Accounts.TradeRow mev = PositionStore.SelectedRows[0] as Accounts.TradeRow;

        if (mev == null)
        {
            return false;
        }

        BuilderBackTesterPanel chart = Charting.AppContext.Instance != null ? Charting.AppContext.Instance.BackTesterPanel : null;

        if (chart == null)
        {
            return false;
        }

        return chart.Instrument.TradableId == mev.Trade.TradableId;
    }

    private void OnViewOnChartClick(object sender, System.EventArgs e)
    {
        if (PositionStore.SelectedRows.Count == 0)
        {
            return;
        }

        Accounts.TradeRow mev = PositionStore.SelectedRows[0] as Accounts.TradeRow;

        if (mev != null)
        {
            // In TSL mode the panel does no chart work itself and hands the row to
            // ViewOnChartRequested subscribers; with none attached the click does nothing.
            if (isTslMode)
            {
                if (ViewOnChartRequested != null)
                {
                    ViewOnChartRequested(mev);
                }
            }
            else
            {
                BuilderBackTesterPanel chart = Charting.AppContext.Instance != null ? Charting.AppContext.Instance.BackTesterPanel : null;

                if (chart != null)
                {
                    Charting.AdvancedChartControl cw = chart.Chart;
                    // The instrument selector is touched only when the chart control shows a
                    // different instrument than the trade.
                    if (cw.CurrentInstrument.TradableId != mev.Trade.TradableId)
                    {
                        // Any exception while switching is caught here, so the trade is still
                        // passed to ViewTradeOnChart on whatever instrument is current.
                        try
                        {
                            // The selector index follows the test item's layout: 0 is the main
                            // instrument and i + 1 is AdditionalData[i], matched by
                            // InstrumentDescription. For example, a trade on AdditionalData[1]
                            // gives 2, and no match leaves -1 with the selector unchanged.
                            int inst = -1;
                            if (chart.testItem.Instrument.InstrumentDescription
                                == mev.Trade.Instrument.InstrumentDescription)
                            {
                                inst = 0;
                            }
                            else
                            {
                                for (int i = 0; i < chart.testItem.AdditionalData.Count; i++)
                                {
                                    if (chart.testItem.AdditionalData[i].instrument.InstrumentDescription
                                        == mev.Trade.Instrument.InstrumentDescription)
                                    {
                                        inst = i + 1;
                                        break;
                                    }
                                }
                            }
                            if (inst != -1)
                            {
                                chart.cbInstruments.SelectedIndex = inst;
                            }
                        }

                        catch
                        {
                        }
                    }

                    ViewTradeOnChart(mev, cw, chart);
                }
            }
        }
    }

    public event ViewOnChartHandler ViewOnChartRequested;

    /// <summary>
    /// Being static, it needs only the row, the chart control and a panel to activate, which may be
    /// null.
    /// </summary>
    public static void ViewTradeOnChart(Accounts.TradeRow newTradeItem, Charting.AdvancedChartControl cw, App.Panels.ApplicationPanelBase appToActivate)
    {
        // The trade's marker is selected by the row's ItemId before any scrolling.
        cw.TradeMarkers.SelectItem(newTradeItem.ItemId);
        DateTime now = newTradeItem.Trade.Time;
        DateTime begin, end;
        cw.GetVisibleTimeRange(out begin, out end);
        // The jump happens only when the trade time lies inside the visible range, ends included;
        // otherwise only the marker selection, activation and RecalcView apply.
        if (now >= begin && now <= end)
        {
            cw.JumpToTime(newTradeItem.Trade.Time, ChartNavigation.BarPosition.First_On_Window);
        }
        if (appToActivate != null)
        {
            appToActivate.Activate();
        }
        // RecalcView runs last, after selection, any jump and activation.
        cw.RecalcView();
    }

    private void OnRowDoubleClicked(QuickTableControls.QuickTable table, QuickTableControls.TableRow row)
    {
        // A double click takes the same path as the menu item, without the enable checks that
        // preparePopup applies to it.
        OnViewOnChartClick(table, System.EventArgs.Empty);
    }

    private void OnTradeMessage(Indicators.IScriptRuntime sender, com.TalnoNor.Trading.message.Message msg)
    {
        // Non-trade messages, events from a runtime other than the one held, and runs without
        // VisualizeBacktesting are ignored.
        if (this.performItems == null || !this.performItems.VisualizeBacktesting || PositionStore == null || !(msg is com.TalnoNor.Trading.message.TradeMessage) || this.performItems != sender)
        {
            return;
        }
        lock (rowsLock)
        {
            // The trade is bound to the sender's account data cache; the guard above makes the
            // sender equal to performItems here.
            PositionStore.GetOrCreateRow(new Accounts.TradeRow(Charting.AppContext.Instance.GetSettings(), new ITrade(sender.AccountValueProperty.DataCache, (com.TalnoNor.Trading.message.TradeMessage)msg)));
        }
    }

    public override void UpdateSettings(bool showLots)
    {
        if (PositionStore != null)
        {
            // Existing rows are refreshed before the base class applies the setting.
            PositionStore.UpdateAllItems(false);
        }
        base.UpdateSettings(showLots);
    }
}
