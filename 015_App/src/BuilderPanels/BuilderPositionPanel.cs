/*
 * Shows the open positions of the current script runtime's account in a table and keeps that table
 * in step with position events while backtesting is visualized. Assigning CurrentPerformItems
 * detaches the old handlers, rebuilds the rows through populate, and attaches new handlers only
 * when VisualizeBacktesting is set. Rows are added from the runtime's PositionClosed
 * notifications. They are removed on the runtime's ClosedPositionEvent or on the shared order
 * book's PositionClosed, and both removals are held back while a direct-market-access runner is
 * neither stopped nor paused. destroy detaches the same three handlers.
 */
using BackTestingResult = Performance;
using System;
using System.Windows.Forms;
using IIdentifiable = OrderTypes.PositionBase;

namespace BuilderPanels;

[Controls2.ScreenName("BuilderPositionPanel")]
public partial class
BuilderPositionPanel : App.Panels.ApplicationPanelBase
,RssManagement.IPanel
{
    public Indicators.IScriptRuntime CurrentPerformItems
    {
        get { return performItems; }
        set
        {
            // Detaching with freshly built delegates works because delegate removal matches by
            // target and method, not by instance.
            try
            {
                //events
                if (performItems != null)
                {
                    performItems.PositionClosed -= new Indicators.PositionEventHandler(OnPositionMessage);
                    performItems.ClosedPositionEvent -= new Indicators.ClosedPositionEventHandler(OnClosedPosition);
                    global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionClosed -= new TradeHistory.OrderUpdateHandler(OnPositionFlattened);
                }
                // The as cast leaves performItems null when the value does not implement
                // IAccountPerformItems, so populate then only clears the table and no handlers are
                // attached.
                this.performItems = value as BackTestingResult.IAccountPerformItems;
                populate();
                if (performItems != null && performItems.VisualizeBacktesting)
                {
                    performItems.PositionClosed += new Indicators.PositionEventHandler(OnPositionMessage);
                    performItems.ClosedPositionEvent += new Indicators.ClosedPositionEventHandler(OnClosedPosition);
                    // A position flattened (closed) in the shared order book removes its row (the book's PositionClosed).
                    global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionClosed += new TradeHistory.OrderUpdateHandler(OnPositionFlattened);
                }
            }
            catch
            {
            }
        }
    }
    public BuilderPositionPanel(
        Charting.AppContext app)
    : base(app)
    {

        // The runner is read once here; if BuilderManager has no instance it stays null, and the
        // close handlers then never hold back a removal.
        runner = Builder.BuilderManager.Instance != null ? Builder.BuilderManager.Instance.Runner : null;
        jbInit();

        HelpTopic = "BuilderPositionPanel.helpIndex";
        Localize();
        IsColumnManagerAvailable = false;
        CanDelete = false;
        CanError = false;
        ThemeChanged();
    }

    protected override void OnConnectToCore()
    {
        base.OnConnectToCore();
        Builder.BuilderManager.Instance.Runner.ApplicationStateChanged += new EventHandler(OnRunnerStateChanged);
    }

    protected override void OnDisconnectFromCore()
    {
        base.OnDisconnectFromCore();
        Builder.BuilderManager.Instance.Runner.ApplicationStateChanged -= new EventHandler(OnRunnerStateChanged);
    }
    public override void populate()
    {
        base.populate();

        // Rows are cleared first, so a null runtime or a missing HoldingsBox leaves an empty
        // table.
        PositionStore.ResetRows();
        if (performItems != null && performItems.HoldingsBox != null)
        {
            PositionStore.IsLiveUpdating = true;
            // Only positions whose id passes FlatIDs get a row; the loop runs between
            // IsLiveUpdating true and false, and a single repaint is requested after it.
            foreach (OrderTypes.Position2 pos in performItems.HoldingsBox.DataCache.OpenOrdersCache.Positions)
            {
                if (performItems.FlatIDs(((IIdentifiable)pos).GetId()))
                {
                    PositionStore.GetOrCreateRow(new Accounts.PositionRow(pos, global::Charting.AppContext.Instance.GetSettings()));
                }
            }
            PositionStore.IsLiveUpdating = false;
            PositionStore.RequestRepaint();
        }
    }
    public override string ToString()
    {
        return "BUILDERPOSITIONPANEL";
    }

    public override string PanelHeader
    {
        get { return Charting.Localization2.Translate("builder.position"); }
    }

    public override void Localize()
    {
        base.Localize();
    }
    public override void jbInit()
    {
        PositionStore = new QuickTableControls.QuickTable();
        // BindTable gets a row with no position and no settings, and the columns exist once it
        // returns, since they are indexed just below.
        PositionStore.BindTable(new Accounts.PositionRow(null, null), this);
        PositionStore.Dock = System.Windows.Forms.DockStyle.Fill;
        PositionStore.AmountText = new QuickTableControls.QuickTable.AmountTextHandler(SetAmountText);
        PositionStore.PopupMenu = PopupMenu;
        PositionStore.FullRowSelect = true;
        PositionStore.ShowFilterRow = false;
        this.Controls.Add(PositionStore);

        // Two columns are moved and two hidden by index, so these numbers depend on the column
        // order PositionRow defines.
        PositionStore.tableColumns[11].DisplayIndex = 6;
        PositionStore.tableColumns[12].DisplayIndex = 8;

        PositionStore.tableColumns[25].Hidden = true;
        PositionStore.tableColumns[26].Hidden = true;

        BuildPopupMenu(false);
        HelpTopic = "positionPanel.helpIndex";
        IsUndockable = false;

        ProcessHotkeysMenu();
    }

    public override void destroy()
    {
        if (performItems != null)
        {
            performItems.PositionClosed -= new Indicators.PositionEventHandler(OnPositionMessage);
            performItems.ClosedPositionEvent -= new Indicators.ClosedPositionEventHandler(OnClosedPosition);
            global::Charting.UserSession.Current.DCache.OpenOrdersCache.PositionClosed -= new TradeHistory.OrderUpdateHandler(OnPositionFlattened);
            performItems = null;
        }
        runner = null;
        base.destroy();
    }

    public override void RecalculateTotal()
    {
        base.RecalculateTotal();

    }

    public override void preparePopup()
    {
        base.preparePopup();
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

    private void OnClosedPosition(Indicators.IScriptRuntime sender, com.TalnoNor.Trading.cache.ClosedPosition closedPosition)
    {
        // Removal is skipped for a null record or null FeatureToggles, and while a
        // direct-market-access runner's debugging step is anything other than Stop or Pause; a
        // null runner or a null AppState never blocks it.
        if (closedPosition == null || FeatureToggles == null || (runner != null && runner.DirectMarketAccess && runner.AppState != null
                && runner.AppState.DebuggingStep != Debugging.DebuggingStep.Stop
                && runner.AppState.DebuggingStep != Debugging.DebuggingStep.Pause))
        {
            return;
        }
        PositionStore.RemoveRow(closedPosition.ID);
    }

    private void OnPositionFlattened(TradeHistory.DataCache2 sender, OrderTypes.Position2 pos)
    {
        if (pos == null || FeatureToggles == null || (runner != null && runner.DirectMarketAccess && runner.AppState != null
                && runner.AppState.DebuggingStep != Debugging.DebuggingStep.Stop
                && runner.AppState.DebuggingStep != Debugging.DebuggingStep.Pause))
        {
            return;
        }
        // Removal goes by the id from PositionBase.GetId, the same id populate passes to FlatIDs.
        PositionStore.RemoveRow(((IIdentifiable)pos).GetId());
    }
    private void OnPositionMessage(Indicators.IScriptRuntime sender, com.TalnoNor.Trading.message.PositionMessage message)
    {
        if (message == null || FeatureToggles == null)
        {
            return;
        }
        // The message carries only an id, so the position is looked up in the holdings cache and
        // an id not found there adds nothing; the handler is attached only after performItems is
        // set and detached before it is replaced.
        OrderTypes.Position2 npmi = performItems.HoldingsBox.DataCache.OpenOrdersCache.FindPositionById(message.PositionId);
        if (npmi != null)
        {
            PositionStore.GetOrCreateRow(new Accounts.PositionRow(npmi, global::Charting.AppContext.Instance.GetSettings()));
        }
    }
    private void OnRunnerStateChanged(object sender, System.EventArgs e)
    {
    }
}
