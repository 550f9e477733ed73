/*
 * Hosts a market depth view inside an application panel and connects it to order entry, account
 * and symbol linking, settings storage and a live VWAP quote. The constructor builds a Level2Panel
 * and subscribes to its table, header bar and order entry events, and the handlers here push
 * symbol and account changes out to linked panels and take them in. Settings travel three ways:
 * the Properties and ColorProperties getters turn the view's state into PropertyItem lists,
 * callBack and CallbackColorProperties apply edited lists back, and the XML members save and load
 * a "Level2" child plus visibility attributes. Orders are built from the order entry form and
 * handed to the account's order maker on a task. The shared level2Panel field is how handlers
 * reach the view; destroy disposes it and sets it to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.gui.panel;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.util.Keyboard;
using LorbeVik.Cache;
using LorbeVik.Cache.Instruments;
using Resources;
using RoundingSetting = Charting.CheckedValue;

using DepthSide = Positions.DepthSource;

using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using EventKind = OrderTypes.QuoteField2;
using SettingsSerialization = Serialization;
namespace Positions;
using AccountFilter = TradeHistory.AccountFilter;

using InstrumentCache = App.DataSource.InstrumentCache;
using EditorKind = ChartStyles.PropertyEditorKind;
// The depth grid's column names (LevelItemColumn.Source) stand in its names class.
using static App.Tables.DepthGridNames;

[Controls2.ScreenName("MarketDepthPanel")]
public partial class MarketDepthPanel : App.Panels.ApplicationPanelBase, Trading.Scheduling.IVwapConsumer, IDisposable
{
    /// <summary>
    /// Returns the same Level2Panel object held in level2Panel, so it becomes null once destroy has
    /// run; callers such as ThemeChanged use the null-conditional operator for that reason.
    /// </summary>
    public Level2Panel DepthView
    {
        get => level2Panel;
    }

    /// <summary>
    /// The flag is stored even when the header bar is missing, so the getter keeps returning the
    /// requested value. The header is only updated and laid out again when it exists. The lookup
    /// handlers below use this setter to show the toolbar for a while and hide it again.
    /// </summary>
    public override bool ShowToolBar
    {
        get => showToolBar;
        set
        {
            showToolBar = value;
            if (level2Panel.HeaderBar != null)
            {
                level2Panel.HeaderBar.HeaderVisible = showToolBar;
                level2Panel.HeaderBar.UpdateLayout();
            }
        }
    }

    /// <summary>
    /// Keeps the View menu check mark and the header's expanded state in step with the flag. Either
    /// target can be absent, for example before jbInit has created the menu item or after destroy,
    /// which is why each is checked for null first.
    /// </summary>
    public bool QuotesVisible
    {
        get => quotesVisible;
        set
        {
            quotesVisible = value;
            if (level1MenuItem != null)
            {
                level1MenuItem.Checked = quotesVisible;
            }
            if (level2Panel != null && level2Panel.HeaderBar != null)
            {
                level2Panel.HeaderBar.IsExpanded = quotesVisible;
            }
        }
    }

    /// <summary>
    /// The field keeps the requested value, but when the localizer hides the
    /// "panel.Level2.menu.View.InstrInfo" key both the menu check and the table title are forced
    /// off. The getter still returns the stored flag, so saving and reloading keeps the user's
    /// choice even while the key is hidden.
    /// </summary>
    public bool InstrInfoVisible
    {
        get => instrInfoVisible;
        set
        {
            instrInfoVisible = value;

            if (instrInfoMenuItem != null)
            {
                instrInfoMenuItem.Checked = !Localizer.IsHidden("panel.Level2.menu.View.InstrInfo") ? instrInfoVisible : false;
            }
            if (level2Panel != null)
            {
                level2Panel.IsVisibleTableTitle = !Localizer.IsHidden("panel.Level2.menu.View.InstrInfo") ? instrInfoVisible : false;
            }
        }
    }

    /// <summary>
    /// Has no backing field: the view's footer visibility is the only place the state lives, so XML
    /// saving reads it straight from the view and loading writes it straight back.
    /// </summary>
    public bool OrderEntryVisible
    {
        get => DepthView.IsFooterVisible;
        set => DepthView.IsFooterVisible = value;
    }

    /// <summary>
    /// Forwards the mode to the view's OrderSettings. callBack sets it from the "LotsMode" combo,
    /// whose item values are the enum's integer values, so the cast there round-trips.
    /// </summary>
    public LotsMode LotsMode
    {
        get => lotsMode;
        set
        {
            lotsMode = value;
            if (level2Panel != null)
            {
                level2Panel.OrderSettings = lotsMode;
            }
        }
    }

    public bool RoundLots
    {
        get => roundLots;
        set
        {
            roundLots = value;
            if (level2Panel != null)
            {
                level2Panel.IsOrderEntryEnabled = roundLots;
            }
        }
    }

    /// <summary>
    /// callBack fills this from the Amount of the "property.RoundedLotsPrecision" setting,
    /// truncated to int; the Properties editor limits that amount to whole numbers from 0 to 10.
    /// </summary>
    public int LotsPrecision
    {
        get => lotsPrecision;
        set
        {
            lotsPrecision = value;
            if (level2Panel != null)
            {
                level2Panel.OrderQuantityLimit = lotsPrecision;
            }
        }

    }

    /// <summary>
    /// The getter returns the live list. The setter never keeps the caller's list: it builds a new
    /// one, so later changes to the argument are not seen here.
    /// </summary>
    public List<Condition<double>> VolumeConditions
    {
        get => volumeConditionList;
        set
        {
            // Conditions are regrouped in a fixed order: Equal, then Less and LessOrEqual by
            // ascending value, then More and MoreOrEqual by descending value, then Between.
            // Example: [More 5, Less 10, Equal 3, Less 2, MoreOrEqual 8, Between] becomes [Equal
            // 3, Less 2, Less 10, MoreOrEqual 8, More 5, Between]. Any condition with another
            // symbol is dropped.
            List<Condition<double>> lst = [];
            // A null value is accepted and leaves an empty list, which is how the constructor
            // starts the field.
            if (value != null)
            {
                var tmp = value.Where(c => c.ComparingSymbol == ComparingSymbols.Equal);
                lst.AddRange(tmp);

                // OrderBy is stable, so two upper-bound conditions with the same value keep their
                // input order.
                var tmp2 = value.Where(c => c.ComparingSymbol == ComparingSymbols.Less || c.ComparingSymbol == ComparingSymbols.LessOrEqual)
                    .OrderBy(c => c.Value);
                lst.AddRange(tmp2);

                var tmp3 = value.Where(c => c.ComparingSymbol == ComparingSymbols.More || c.ComparingSymbol == ComparingSymbols.MoreOrEqual)
                    .OrderByDescending(c => c.Value);
                lst.AddRange(tmp3);

                // Between conditions are not sorted and stay in the order they were given.
                var tmp4 = value.Where(c => c.ComparingSymbol == ComparingSymbols.Between);
                lst.AddRange(tmp4);
            }
            volumeConditionList = lst;
        }
    }

    /// <summary>
    /// Builds the panel in a fixed order: menus first through jbInit, then the view and its event
    /// wiring, then the state setters that need the view, and last the tab order manager, which
    /// must see every control.
    /// </summary>
    public MarketDepthPanel(Charting.AppContext app) : base(app)
    {
        // Visibility defaults are set on the fields directly, before any control exists, so no
        // setter side effects run here.
        showToolBar = true;
        quotesVisible = true;
        instrInfoVisible = true;

        rightPanelWidthRatio = 1.0D;
        // Each group id is a "#n#" prefix plus a localized title; the colour and property items
        // below join a group by carrying exactly this string in PropertyItem.Group.
        tableGroupId = "#0#" + Charting.Localization2.Translate("tablesettings.tableGroup");
        tiersGroupId = "#1#" + Charting.Localization2.Translate("tablesettings.tiersGroup");
        monitorsGroupId = "#2#" + Charting.Localization2.Translate("tablesettings.monitorsGroup");
        tradingGroupId = "#3#" + Charting.Localization2.Translate("tablesettings.tradingGroup");

        vertScrollVisible = true;
        ContextMenuStrip = null;
        IsContextMenuHidden = true;
        // rightPanelWidthRatio ends at 2.5 here; callBack can replace it from the hidden
        // "koefRightPanelWidth" property that Properties writes.
        rightPanelWidthRatio = 2.5D;
        // jbInit builds the popup and View menus while level2Panel is still null, so setters it
        // may reach check the view for null.
        jbInit();
        ShowInstrumentInHeader = true;
        UpdatePanelName();
        SetSizeLimited(410, 450);
        PositionOnOwner();
        Panel panel = new()
        {
            Padding = new Padding(0),
            Dock = DockStyle.Fill,
        };
        // The view is given this panel as its owner and the current instrument field; it fills the
        // padding-free host panel.
        level2Panel = new Level2Panel(instrument, this)
        {
            Dock = DockStyle.Fill,
            DragAllowedTypes = singleTypes,
        };
        // These four subscriptions on the view are removed again in destroy; adding another one
        // here means adding its removal there too.
        level2Panel.DropOperation += list1_DropOperation;
        level2Panel.SymbolPriceClicked += OnSymbolPriceClicked;
        level2Panel.TableSelectionChanged += OnTableSelectionChanged;
        level2Panel.TableScrolled += OnTableScrolled;
        level2Panel.TabStop = false;
        // The order entry area shares the panel's popup menu, so right-clicking the form opens the
        // same Monitor and View items.
        level2Panel.OrderEntryPanel.ContextMenuStrip = PopupMenu;
        panel.TabStop = false;
        // Order type changes are observed, and the form's account list joins AccountListBoxes,
        // only when the order entry has state to work with.
        if (level2Panel.OrderEntryPanel != null && level2Panel.OrderEntryPanel.OrderEntryState != null)
        {
            level2Panel.OrderEntryPanel.OrderTypeChanged += OnOrderTypeChanged;
            if (level2Panel.OrderEntryPanel.AccountList != null)
            {
                this.AccountListBoxes.Add(level2Panel.OrderEntryPanel.AccountList);
            }

        }
        // The header's account selector is registered as well, so both account pickers are handled
        // as the panel's account lists.
        if (level2Panel.HeaderBar.AccountSelector != null)
        {
            this.AccountListBoxes.Add(level2Panel.HeaderBar.AccountSelector);
        }
        // Header events drive symbol and account changes; the drag handlers let instruments,
        // watchlist items, users and account rows be dropped on the header.
        level2Panel.HeaderBar.SymbolChanged += OnSymbolChanged;
        level2Panel.HeaderBar.AccountChanged += OnAccountChanged;
        level2Panel.HeaderBar.AllowDrop = true;
        level2Panel.HeaderBar.DragEnter += InstrCombo_DragEnter;
        level2Panel.HeaderBar.DragDrop += InstrCombo_DragDrop;
        level2Panel.HeaderBar.QuotePanel.ItemsChanged += OnQuoteSettingsChanged;
        level2Panel.TableStyle = PopupMenu;
        // Remembers the quote cell keyed "VWAP+" and its current visibility;
        // OnQuoteSettingsChanged later compares against that remembered visibility to decide
        // whether to restart the VWAP calculator.
        SetVwapCell(level2Panel.HeaderBar.QuotePanel.FindItem("VWAP+"));
        ToolStripMenuItem toolStripMenuItem = GetMenuCommandById("panel.menu.view.layout.Grid");
        if (toolStripMenuItem != null)
        {
            // The Grid menu item is checked whenever the table draws any cell borders, i.e. its
            // mode is anything other than None.
            toolStripMenuItem.Checked = !(level2Panel.TableMode == QuickTableControls.CellBorderStyle2.None);
        }
        panel.Controls.Add(level2Panel);
        Controls.Add(panel);
        // WinForms docks controls from the back of the z-order first, so sending the header bar
        // and order entry panel to the back lets them claim their edges before the fill-docked
        // table takes the remaining space.
        panel.BringToFront();
        level2Panel.HeaderBar.SendToBack();
        level2Panel.OrderEntryPanel.SendToBack();
        SymbolLinkEnabled = true;
        isAccountLinkable = true;
        // Set through the property after the view exists so the menu check and the table title are
        // both switched off, not only the field.
        InstrInfoVisible = false;
        // The lookup popup becomes the panel's popup form; its LostFocus and Closed events hide
        // the toolbar again when the lookup was what showed it.
        PopupForm = level2Panel.HeaderBar.LookupPopup;
        level2Panel.HeaderBar.LookupPopup.LostFocus += OnLookupPopupLostFocus;
        level2Panel.HeaderBar.LookupPopup.Closed += OnLookupPopupClosed;

        // Goes through the VolumeConditions setter, which starts the list empty.
        VolumeConditions = new List<Condition<double>>();

        sourceConditionList = new List<Condition<string>>();
        // Default quantities for PlaceOrderByQtyIndex: index 0 places 1, index 1 places 3, index 2
        // places 5. Properties exposes one "property.WorkingQtyN" item per entry and callBack
        // writes edits back by index.
        workingQuantities = new List<double> { 1, 3, 5 };

        ThemeChanged();
        Localize();
        TabStop = false;
        // UpdateTotal reads the order entry state, so it can only run after the view and its order
        // entry panel have been created above.
        UpdateTotal();
        UpdateColumnsVisibility();
        // The default VWAP window runs from 0 ms to one day; it is editable only when the VWAP
        // function is allowed, through the "property.MD.VWAP.TimeInterval" item.
        vwapInterval = new Charting.Interval<TimeSpan>(TimeSpan.FromMilliseconds(0), TimeSpan.FromDays(1));
        // The tab order manager is built last so its control list includes every control added
        // above; OnOrderTypeChanged rebuilds the list later.
        tabOrderManager = new MarketDepthTabOrder.MarketDepthTabOrderManager<MarketDepthPanel>(this);
        tabOrderManager.BuildControlList();
    }

    /// <summary>
    /// Undoes a toolbar that only the lookup made visible, then gives focus back to the depth view;
    /// a toolbar the user had shown stays as it was.
    /// </summary>
    private void OnLookupPopupClosed(object sender)
    {
        if (toolBarShownByLookup)
        {
            ShowToolBar = false;
            toolBarShownByLookup = false;
            if (level2Panel != null)
            {
                level2Panel.Focus();
            }
        }
    }

    /// <summary>
    /// When the toolbar is hidden and the lookup gets focus, the toolbar is shown and the flag
    /// records that the lookup did it, so OnLookupPopupClosed or OnLookupPopupLostFocus can hide it
    /// again.
    /// </summary>
    protected override void OnLookupGetFocus(KeyPressEventArgs e)
    {
        if (!ShowToolBar)
        {
            ShowToolBar = true;
            toolBarShownByLookup = true;
        }
        base.OnLookupGetFocus(e);
    }

    /// <summary>
    /// Same restore as on close but without moving focus, since focus has already left the popup.
    /// </summary>
    private void OnLookupPopupLostFocus(object sender, EventArgs e)
    {
        if (toolBarShownByLookup)
        {
            ShowToolBar = false;
            toolBarShownByLookup = false;
        }
    }

    private void SetSymbolDescription(InstrumentDescription s)
    {
        if (level2Panel != null && level2Panel.HeaderBar != null)
        {
            level2Panel.HeaderBar.SetSymbol(s);
        }
    }

    #region Drag and Drop
    /// <summary>
    /// Only an object[] payload is handled; the whole array goes to AccessControl.Instance.attach,
    /// and the drop does nothing when that instance is missing.
    /// </summary>
    private void InstrCombo_DragDrop(object sender, DragEventArgs e)
    {
        object[] data = null;
        if (e.Data.GetDataPresent(typeof(object[])))
        {
            data = (object[])e.Data.GetData(typeof(object[]));
        }
        if (data == null)
        {
            return;
        }

        if (App.Panels.AccessControl.Instance != null)
        {
            App.Panels.AccessControl.Instance.attach(this, data);
        }
    }

    /// <summary>
    /// The drop is offered as Copy as soon as one element is an instrument, watchlist item, user or
    /// account row; the loop stops at the first match. When nothing matches, Effect is not set
    /// here.
    /// </summary>
    private void InstrCombo_DragEnter(object sender, DragEventArgs e)
    {
        object[] data = null;
        if (e.Data.GetDataPresent(typeof(object[])))
        {
            data = (object[])e.Data.GetData(typeof(object[]));
        }

        if (data == null)
            return;


        foreach (object o in data)
        {
            switch (o)
            {
                case IInstrument:
                    e.Effect = DragDropEffects.Copy;
                    return;
                case Accounts.WatchlistItem:
                    e.Effect = DragDropEffects.Copy;
                    return;
                case User:
                    e.Effect = DragDropEffects.Copy;
                    return;
                case Accounts.AccountRow:
                    e.Effect = DragDropEffects.Copy;
                    return;
            }
        }
    }
    #endregion

    /// <summary>
    /// Re-publishes the last quote price to the form and rebuilds the tab order list, so Tab moves
    /// through the controls that are present after the order type change.
    /// </summary>
    private void OnOrderTypeChanged()
    {
        level2Panel.PublishLastQuotePrice();
        tabOrderManager.BuildControlList();
    }

    /// <summary>
    /// The new account is stored for GetAccount and UpdateTotal, then passed to the total panel and
    /// the view. It is linked out to other panels only while Instruments2.ActionGate reports it is
    /// not enabled.
    /// </summary>
    private void OnAccountChanged(Account newAccount)
    {
        selectedAccount = newAccount;
        if (level2Panel != null)
        {
            if (level2Panel.TotalPanel != null)
            {
                level2Panel.TotalPanel.Account = newAccount;
            }
            level2Panel.SetAccount(newAccount);
        }
        if (!Instruments2.ActionGate.IsEnabled())
        {
            AccountLinking_Out(newAccount.ToList());
        }
    }

    public void QuickBuy()
    {
        OrdersPanel.CancelMostRecent(instrument, level2Panel.OrderEntryPanel.SelectedAccount, PlacedFrom.MARKETDEPTH);
    }

    public void QuickSell()
    {
        OrdersPanel.CancelAllForInstrument(instrument, level2Panel.OrderEntryPanel.SelectedAccount, PlacedFrom.MARKETDEPTH);
    }

    #region Подготовка параметров заявки
    /// <summary>
    /// Builds place-order parameters from the form's values and the given side, amount and account,
    /// then runs the order maker's HoldOrderParametersData on the thread pool and returns that
    /// task. Exceptions while building the parameters are thrown to the caller directly; those from
    /// HoldOrderParametersData surface only through the returned task. Neither caller in this class
    /// awaits the task.
    /// </summary>
    public Task SubmitOrderAsync(
        Instruments2.OrderParameters orderParameters,
        bool isBuy,
        double amount,
        Account account,
        int orderType,
        CloseCallback callback)
    {
        // The side is coded as 10000 for buy and 10001 for sell; the same code goes into the
        // extension's SideCode and into the parameters.
        int ClientCode = isBuy ? 10000 : 10001;

        // The form's extension is cloned and SideCode is set on the object Clone returns; the
        // result is null when there is no order entry state or no extension.
        Instruments2.OrderExtension orderExtraParameters = level2Panel.OrderEntryPanel.OrderEntryState?.GetExtension()?.Clone() as Instruments2.OrderExtension;

        if (orderExtraParameters != null)
        {
            orderExtraParameters.SideCode = ClientCode;
        }

        // When the account has no DataCache the parameters are null, and the task below also
        // yields null.
        Orders.ClosePositionOrder submitOrderParams = account.DataCache?.GetOrderMaker().
            CreatePlaceOrderParameters(instrument, ClientCode, amount,
                orderParameters.GetPrice().Value,
                orderParameters.GetStopPrice().Value,
                orderParameters.GetTif().Value,
                orderType, account, instrument.RouteId, orderParameters.GetExpireTime().Value,
                string.Empty, string.Empty, orderParameters.GetComment(), -1, null, instrument.ExpDate, false, false,
                PlacedFrom.MARKETDEPTH, orderExtraParameters, -1.0,
                callback, null, level2Panel.OrderEntryPanel.GetOrdersList(), null,
                orderParameters.GetProductType().Value, "-1",
                null, null, null, null, null, null,
                orderParameters.GetLeverage(), null, null, null, null);
        // The lambda captures submitOrderParams, so the hold request uses exactly the parameters
        // built above.
        Task<CloseRequest> findTask = Task.Run(() =>
        {
            return account.DataCache?.GetOrderMaker().HoldOrderParametersData(submitOrderParams);
        });
        return findTask;
    }

    /// <summary>
    /// Uses the position quantity from order entry, converted to lots when the session does not use
    /// lots. A failed placement is logged and shown.
    /// </summary>
    public void PlaceOrderFromSelection(bool isBuy, int? selectedOrderType)
    {
        try
        {
            Account account = level2Panel.OrderEntryPanel.SelectedAccount;
            double amount = level2Panel.OrderEntryPanel.GetOpenPositionQuantity();
            // Converts a quantity in units to lots when the session doesn't count in lots.
            // Example: 500 with a LotSize of 100 becomes 5.
            if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
            {
                amount /= instrument.LotSize;
            }
            var orderParameters = level2Panel.OrderEntryPanel.BuildOrderFromForm();
            // A zero or negative amount, or a form that can't build parameters, ends the call
            // without any message.
            if (amount > 0 && orderParameters != null)
            {
                // An explicit order type overrides the form's; null keeps the form's current type.
                var orderType = selectedOrderType.GetValueOrDefault(orderParameters.GetOrderType().Value);
                SubmitOrderAsync(orderParameters, isBuy, amount, account, orderType, null);
            }
        }
        catch (Exception ex)
        {
            Utils.LogException(ex);
            OrderEntry2.AdvancedMessageBox.ShowErrorDialog(ex.Message, Charting.Localization2.Translate("general.trading.refused"));
        }
    }

    public void PlaceOrderByQtyIndex(bool isBuy, int qtyIndex)
    {
        // Refuses with an error dialog when the instrument has no tradable session, before reading
        // any quantity.
        if (CachedInstrument.GetTradableSessions(instrument).Count == 0)
        {
            OrderEntry2.AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("general.trading.cantPlaceOrderWhileSessionStatus"),
                Charting.Localization2.Translate("general.trading.refused"));
            return;
        }
        var account = level2Panel.OrderEntryPanel.SelectedAccount;
        double amount;
        // Index -1 takes the amount from the order entry panel after ValidateInput succeeds,
        // dividing by LotSize when quantities aren't counted in lots; a failed validation ends the
        // call.
        if (qtyIndex == -1)
        {
            if (!level2Panel.OrderEntryPanel.ValidateInput(true, false, false, false))
            {
                return;
            }

            amount = (double)level2Panel.OrderEntryPanel.StopLossValue;
            if (!Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
            {
                amount /= instrument.LotSize;
            }
        }
        else
        {
            // Other indexes pick a working quantity as stored, without lot conversion. Example:
            // index 2 with the default list places 5.
            amount = workingQuantities[qtyIndex];
        }

        var orderParameters = level2Panel.OrderEntryPanel.BuildOrderFromForm();
        if (amount > 0 && orderParameters != null)
        {
            try
            {
               // OnOrderSubmitted is passed as the callback so the result is shown in the
               // positions panel.
               SubmitOrderAsync(orderParameters, isBuy, amount, account, orderParameters.GetOrderType().Value,
                    OnOrderSubmitted);
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                OrderEntry2.AdvancedMessageBox.ShowErrorDialog(ex.Message, Charting.Localization2.Translate("general.trading.refused"));
            }
        }
    }

    /// <summary>
    /// Switches the form to order type 10030 and puts focus on the control named "Price". Nothing
    /// happens when that order type has no handler, and any failure is only logged.
    /// </summary>
    public void PrepareLimitOrder()
    {
        try
        {
            if (global::Charting.UserSession.Current.OrderTypes.FindOrderType(10030).
                    GetHandler() == null)
            {
                return;
            }

            level2Panel.OrderEntryPanel.SelectOrderType(10030);
            TabOrdering.TabOrderItem item = new TabOrdering.TabOrderItem();
            item.setPropID("Price"); // the control name the tab item matches
            TabOrdering.TabOrderManager<MarketDepthPanel>.FocusFirstControl(this, item);
        }
        catch (Exception exception)
        {
            Utils.Log("MarketDepthPanel", "MarketDepthPanel::PrepareLimitOrder::" + exception.Message, 
                EventKind.Error);
        }
    }

    /// <summary>
    /// A null result is ignored; anything else is shown through PositionsPanel.ShowOrderResult.
    /// </summary>
    private void OnOrderSubmitted(CloseRequest parameters)
    {
        if (parameters != null)
        {
            PositionsPanel.ShowOrderResult(parameters);
        }
    }
    #endregion

    public void SendToTradingPanel(int buySell, PlacedFrom panel)
	{
        OrderEntry.AdvancedOrderEntry.CancelNearestPricedOrders(getInstrument(), GetAccount(), buySell, panel);
	}

    /// <summary>
    /// An "all accounts" lookup selection is ignored; any other account list is passed to the
    /// header bar.
    /// </summary>
    public override void AccountLinking_In(List<Account> accounts, App.Panels.ApplicationPanelBase? app = null)
    {
        if (Account.IsAllLookupAccount(accounts))
        {
            return;
        }
        if (level2Panel != null && level2Panel.HeaderBar != null)
        {
            level2Panel.HeaderBar.SetAccounts(accounts);
        }
    }

    /// <summary>
    /// Returns the order entry's selected account as a list, or null when there is no order entry
    /// panel or no selection.
    /// </summary>
    public override List<Account>? GetLinkingAccount()
    {
        return level2Panel.OrderEntryPanel?.SelectedAccount?.ToList();
    }

    /// <summary>
    /// The linked symbol is whatever the header bar currently shows, or null without a header bar.
    /// </summary>
    public override IInstrument? GetLinkingSymbol()
    {
        return level2Panel.HeaderBar?.CurrentSymbol;
    }
    
    // Back to default settings
    public override void ResetToDefaults()
	{
		// Both template stores are keyed by ToString(), which is "LEVEL2PANEL"; from each layout
		// only the first child element named "Level2" is used.
		var xmlElement = Accounts.TemplateStore.Instance.GetAutoLayout(ToString());
		var element1 = xmlElement?.ChildNodes.OfType<XmlElement>().FirstOrDefault(node => node.Name == "Level2");
        var xmlElement2 = Accounts.TemplateStore.Instance.GetDefaultLayout(ToString());
        var element2 = xmlElement2?.ChildNodes.OfType<XmlElement>().FirstOrDefault(node => node.Name == "Level2");
        // With neither template available the view falls back to empty tables with refreshed
        // titles.
        if (element1 == null && element2 == null)
		{
			DepthView.ClearTables();
			DepthView.UpdateTableTitles();
			UpdateColumnsVisibility();
		}
		else
		{
			// The program's template first, then the user's over it; a missing one is skipped.
			if (element2 != null)
				DepthView.LoadSettings(element2, true);
			if (element1 != null)
				DepthView.LoadSettings(element1, true);
			UpdateColumnsVisibility();
		}

	}

    /// <summary>
    /// The instrument field is replaced even with null. A non-null instrument is also pushed to the
    /// view, renamed into the panel title and starts a new VWAP calculation; in both cases linked
    /// panels are told about the change.
    /// </summary>
    private void OnSymbolChanged(IInstrument instr)
    {
        instrument = instr;
        if (instr != null)
        {
            if (level2Panel != null)
            {
                level2Panel.SetInstrument(instr);
                UpdatePanelName();
                RestartVwap();
            }
        }

        // A null symbol is linked out as a null description before returning.
        if (instr == null)
        {
            SymbolLinking_Out(null);
            return;
        }

        SymbolLinking_Out(instr?.InstrumentDescription);
    }

    // Panel Header
    public override string PanelHeader => Charting.Localization2.Translate("panel.level2");

    public void OnAccountNameChanged(string acc)
    {
    }

    /// <summary>
    /// A manual start position makes WinForms use the form's Location, which the constructor sets
    /// through PositionOnOwner.
    /// </summary>
    private void InitializeForm()
    {
        AutoScaleBaseSize = new Size(5, 13);
        Name = "Market Depth";
        StartPosition = FormStartPosition.Manual;
    }

	/// <summary>
	/// Builds the Monitor submenu, the View submenu and the hotkey menu, and hides base menu
	/// commands this panel doesn't offer. It runs from the constructor before level2Panel exists.
	/// </summary>
	public override void jbInit()
    {
        InitializeForm();
        // The whole Monitor submenu can be hidden through the localizer; PrepareMonitorMenu
        // applies the same check each time the menu opens.
        monitorMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.Monitor")) { Visible = !Localizer.IsHidden("panel.Level2.menu.Monitor") };
        PopupMenu.Items.Add(monitorMenuItem);
        // Both add items start with the same bare label; PrepareMonitorMenu appends the market
        // maker or price they would add and stores it in Tag before they are shown.
        addMmidMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.AddMonitor"));
        addMmidMenuItem.Click += new EventHandler(addMMID);
        monitorMenuItem.DropDownItems.Add(addMmidMenuItem);
        addPriceMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.AddMonitor"));
        addPriceMenuItem.Click += new EventHandler(addPrice);
        monitorMenuItem.DropDownItems.Add(addPriceMenuItem);
        removeMmidMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.RemoveMonitor"));
        removePriceMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.RemoveMonitor"));
        BuildPopupMenu(true);
        // The Monitor submenu is rebuilt from scratch each time the popup opens, so it always
        // reflects the current monitored keys and prices.
        PopupMenu.Opening += OnToolBarOpening;

        ToolStripMenuItem viewMenu = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.View"))
        {
            Tag = "panel.Level2.menu.View"
        };
        viewMenu.DropDownItems.Add(new ToolStripSeparator());
        level1MenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.View.Level1"))
        {
            Tag = "panel.Level2.menu.View.Level1"
        };
		level1MenuItem.Click += OnViewMenuItemClick;

        // Checked to match the constructor's default of quotes visible; the QuotesVisible setter
        // keeps it in step afterwards.
        level1MenuItem.Checked = true;
        viewMenu.DropDownItems.Add(level1MenuItem);

        instrInfoMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.View.InstrInfo"))
        {
            Tag = "panel.Level2.menu.View.InstrInfo"
        };
		instrInfoMenuItem.Click += OnViewMenuItemClick;

        instrInfoMenuItem.Checked = true;
        instrInfoMenuItem.Visible = !Localizer.IsHidden("panel.Level2.menu.View.InstrInfo");
        viewMenu.DropDownItems.Add(instrInfoMenuItem);

        showScrollMenuItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.View.showScroll"))
        {
            Tag = "panel.Level2.menu.View.showScroll"
        };
		showScrollMenuItem.Click += OnViewMenuItemClick;

        showScrollMenuItem.Checked = true;
        // The click handler toggles this item itself and then syncs through VertScrollVisible.
        showScrollMenuItem.CheckOnClick = false;
        viewMenu.DropDownItems.Add(showScrollMenuItem);

        // The View menu goes just before the export command, or before the columns manager when
        // there is no export command; when neither is in the popup the View menu is not inserted
        // at all.
        var exportButtonMenuItem = GetMenuCommandById("panel.menu.export");

        if (exportButtonMenuItem != null && PopupMenu.Items.IndexOf(exportButtonMenuItem) >= 0)
        {
            var toolBarButtonIndex = PopupMenu.Items.IndexOf(exportButtonMenuItem);
            PopupMenu.Items.Insert(toolBarButtonIndex, viewMenu);
        }
        else
        {
            var columnMenuItem = GetMenuCommandById("panel.menu.ColumnsManager");
            if (columnMenuItem != null && PopupMenu.Items.IndexOf(columnMenuItem) >= 0)
            {
                var columnIndex = PopupMenu.Items.IndexOf(columnMenuItem);
                PopupMenu.Items.Insert(columnIndex, viewMenu);
            }
        }

        // These base commands (filter, find, lock sort, scrolls, font, table alerts, group by) are
        // hidden for this panel; preparePopup shows the filter manager again each time the popup
        // is prepared.
        var t4 = GetMenuCommandById("panel.menu.filter");
        if (t4 != null)
        {
            t4.Visible = false;
        }
        t4 = GetMenuCommandById("panel.menu.filter.Find");
        if (t4 != null)
        {
            t4.Visible = false;
        }
        t4 = GetMenuCommandById("panel.menu.view.layout.LockSort");
        if (t4 != null)
        {
            t4.Visible = false;
        }
        t4 = GetMenuCommandById("panel.menu.view.layout.Scrolls");
        if (t4 != null)
        {
            t4.Visible = false;
        }
        t4 = GetMenuCommandById("panel.menu.view.layout.Font");
        if (t4 != null)
        {
            t4.Visible = false;
        }
        t4 = GetMenuCommandById("panel.menu.TableAlerts");
        if (t4 != null)
        {
            t4.Visible = false;
        }
        t4 = GetMenuCommandById("panel.menu.GroupBy");
        if (t4 != null)
        {
            t4.Visible = false;
        }

        // Hotkeys are processed after the menus exist; HeaderButtons asks the base panel for both
        // symbol and account buttons.
        ProcessHotkeysMenu();
        HelpTopic = "marketDepthPanel.helpIndex";
        HeaderButtons = App.Panels.HeaderButtonFlags.SymbolAndAccount;
    }

    /// <summary>
    /// The null-conditional call lets this run from the constructor and after destroy.
    /// </summary>
    public override void ThemeChanged()
    {
        base.ThemeChanged();
        DepthView?.ThemeChanged();
    }

    /// <summary>
    /// Resets the add and remove items to their bare localized labels; PrepareMonitorMenu appends
    /// the key or price again the next time the menu opens.
    /// </summary>
    private void LocalizeMonitorMenu()
    {
        if (addMmidMenuItem != null)
        {
            addMmidMenuItem.Text = Charting.Localization2.Translate("panel.Level2.menu.AddMonitor");
        }
        if (addPriceMenuItem != null)
        {
            addPriceMenuItem.Text = Charting.Localization2.Translate("panel.Level2.menu.AddMonitor");
        }
        if (removeMmidMenuItem != null)
        {
            removeMmidMenuItem.Text = Charting.Localization2.Translate("panel.Level2.menu.RemoveMonitor");
        }
        if (removePriceMenuItem != null)
        {
            removePriceMenuItem.Text = Charting.Localization2.Translate("panel.Level2.menu.RemoveMonitor");
        }
    }

    public override void Localize()
    {
        base.Localize();
        if (level2Panel != null)
        {
            level2Panel.Localize();
        }
        // The VWAP status texts are cached here so UpdateVWAP can write them into the quote cell
        // without translating on every update.
        vwapCalculatingText = Charting.Localization2.Translate("property.MD.VWAP.Calculating");
        vwapWaitingText = Charting.Localization2.Translate("property.MD.VWAP.WaitingForCalculating");

        LocalizeMonitorMenu();
    }

    /// <summary>
    /// One handler serves all three View items and tells them apart by reference.
    /// </summary>
    private void OnViewMenuItemClick(object sender, EventArgs e)
    {
        if (sender is ToolStripMenuItem item)
        {
            // The check mark is flipped before dispatch, so QuotesVisible and InstrInfoVisible
            // receive the new state.
            item.Checked = !item.Checked;
            if (sender == level1MenuItem)
            {
                QuotesVisible = item.Checked;
                return;
            }
            if (sender == instrInfoMenuItem)
            {
                InstrInfoVisible = item.Checked;
                return;
            }
            if (sender == showScrollMenuItem)
            {
                // The scroll item is driven from the field, not from the check mark; the
                // VertScrollVisible setter then sets the check mark to match.
                VertScrollVisible = !vertScrollVisible;
            }
        }
    }

    /// <summary>
    /// Evaluates whether trading is allowed for the selected account (or an empty account list when
    /// none is selected), the current instrument and the form's order and product types, keeps the
    /// result in accountFilterResult, then lets the view refresh.
    /// </summary>
    public override void UpdateTotal()
    {
        base.UpdateTotal();
        List<Account> lstAccs = [];
        if (selectedAccount != null)
        {
            lstAccs.Add(selectedAccount);
        }
        accountFilterResult = TradeHistory.TradeAllowance.Evaluate(
            new AccountFilter(
                lstAccs,
                instrument,
                level2Panel.OrderEntryPanel.OrderEntryState.OrderType,
                level2Panel.OrderEntryPanel.OrderEntryState.ProductType));
        if (level2Panel != null)
        {
            level2Panel.RefreshTimerTick();
        }
    }

    public override void UpdateGraphics()
    {
        base.UpdateGraphics();
       level2Panel?.UpdateGraphics2();
    }

    /// <summary>
    /// Flags a redraw only when one isn't already pending and the view reports a refresh is due.
    /// </summary>
    public override void RecalculateTotal()
    {
        base.RecalculateTotal();
        if (level2Panel != null && !level2Panel.NeedsRedraw)
        {
            if (level2Panel.IsRefreshDue(true, out _))
            {
                level2Panel.NeedsRedraw = true;
            }
        }
    }

    /// <summary>
    /// Does nothing unless the panel is in the Loaded state. Re-assigning InstrInfoVisible sends
    /// the stored flag through the setter again, so the menu check and table title match it after
    /// the data reload.
    /// </summary>
    public override void populate()
    {
        base.populate();
        if (m_panelMode != FormActivation.PanelState.Loaded)
        {
            return;
        }
        if (level2Panel != null)
        {
            level2Panel.ReloadData();
        }
        InstrInfoVisible = instrInfoVisible;
    }

    // Receive XML settings
    public override XmlElement GetXmlSettings(bool isCommon, bool allowHidden, bool isTemplate)
    {
        // The "Level2" child and the three visibility attributes are written in separate try
        // blocks, so a failure while saving the view still leaves the attributes written, and the
        // reverse.
        XmlElement element = base.GetXmlSettings(isCommon, allowHidden, isTemplate);
        try
        {
            if (level2Panel != null)
            {
                element.AppendChild(level2Panel.SaveSettings(isCommon));
            }
        }
        catch
        {

        }
        try
        {
            // The attributes record quotes, instrument info and order entry visibility as "True"
            // or "False", which SetXmlSettings reads back with bool.Parse.
            element.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("IsVisibleQuotes"));
            element.Attributes["IsVisibleQuotes"].Value = QuotesVisible.ToString();
            element.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("IsVisibleInstrInfo"));
            element.Attributes["IsVisibleInstrInfo"].Value = InstrInfoVisible.ToString();
            element.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("IsVisibleOE"));
            element.Attributes["IsVisibleOE"].Value = OrderEntryVisible.ToString();
        }
        catch
        {

        }

        return element;
    }

    //Set XML settings
    public override void SetXmlSettings(XmlElement element)
    {
        try
        {
            base.SetXmlSettings(element);
            // Every child named "Level2" is loaded into the view, in document order.
            for (int i = 0; i < element.ChildNodes.Count; i++)
            {
                if (element.ChildNodes[i].Name == "Level2" && level2Panel != null)
                {
                    level2Panel.LoadSettings((XmlElement)element.ChildNodes[i], false);
                }
            }

            try
            {
                // Order entry becomes visible only when the saved flag is true and the user is
                // allowed the trading function. A value bool.Parse can't read is logged and skips
                // the attributes after it.
                if (element.HasAttribute("IsVisibleOE"))
                {
                    OrderEntryVisible = bool.Parse(element.Attributes["IsVisibleOE"].Value) && 
                        global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING");
                }
                if (element.HasAttribute("IsVisibleQuotes"))
                {
                    QuotesVisible = bool.Parse(element.Attributes["IsVisibleQuotes"].Value);
                }
                if (element.HasAttribute("IsVisibleInstrInfo"))
                {
                    InstrInfoVisible = bool.Parse(element.Attributes["IsVisibleInstrInfo"].Value);
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }
        catch (Exception e)
        {
            Utils.LogException(e);
        }
    }

    public override void ReInitialize()
    {
        // Re-applies the view's own instrument, if it has one, so the view rebuilds for it, then
        // restarts VWAP for the current settings.
        base.ReInitialize();
        if (level2Panel != null && level2Panel.OrderEntryPanel != null && level2Panel.Instrument2 != null)
        {
            level2Panel.SetInstrument(level2Panel.Instrument2);
        }
        RestartVwap();
    }

    /// <summary>
    /// The item's Tag holds the market maker key, set by PrepareMonitorMenu; a Tag that isn't a
    /// string only triggers a redraw.
    /// </summary>
    internal virtual void removeMMID(object? event_sender, EventArgs? e)
    {
        ToolStripMenuItem item = (ToolStripMenuItem)event_sender;
        if (item.Tag is string)
        {
            level2Panel.MarketMakerKeys.Remove((string)item.Tag);
        }
        level2Panel.NeedsRedraw = true;
    }

    internal virtual void removeMMIDAll(object? event_sender, EventArgs? e)
    {
        level2Panel.MarketMakerKeys.Clear();
        level2Panel.NeedsRedraw = true;
    }

    /// <summary>
    /// The Tag must be a boxed double, as PrepareMonitorMenu stores it, or the unboxing cast
    /// throws.
    /// </summary>
    internal virtual void removePrice(object? event_sender, EventArgs? e)
    {
        ToolStripMenuItem item = (ToolStripMenuItem)event_sender;
        level2Panel.RemovePriceLevel((double)item.Tag);
        level2Panel.NeedsRedraw = true;
    }

    internal virtual void removePriceAll(object? event_sender, EventArgs? e)
    {
        level2Panel.PriceLevels.Clear();
        level2Panel.NeedsRedraw = true;
    }

    /// <summary>
    /// Clears both monitor kinds, market makers first, then prices.
    /// </summary>
    internal virtual void removeAllMonitors(object? event_sender, EventArgs? e)
    {
        removeMMIDAll(event_sender, e);
        removePriceAll(event_sender, e);
    }

    /// <summary>
    /// The Tag carries an action prefix. Example: "$$add$$ABC" adds the key "ABC", while
    /// "$$remove$$ABC" removes it. Replace removes every occurrence of the prefix text in the
    /// string.
    /// </summary>
    internal virtual void addMMID(object? event_sender, EventArgs? e)
    {
        string val = (string)((ToolStripMenuItem)event_sender).Tag;
        if (val.StartsWith("$$add$$"))
        {
            level2Panel.AddMarketMakerKey(val.Replace("$$add$$", ""));
        }
        else if (val.StartsWith("$$remove$$"))
        {
            level2Panel.MarketMakerKeys.Remove(val.Replace("$$remove$$", ""));
        }
        level2Panel.NeedsRedraw = true;
    }

    /// <summary>
    /// The Tag's sign selects the action: a positive price is added as a monitored level, a
    /// negative one removes the level at its absolute value, and zero only triggers a redraw.
    /// </summary>
    internal virtual void addPrice(object? event_sender, EventArgs? e)
    {
        double val = (double)((ToolStripMenuItem)event_sender).Tag;
        if (val > 0)
        {
            level2Panel.AddPriceLevel(val);
        }
        else if (val < 0)
        {
            level2Panel.RemovePriceLevel(-val);
        }
        level2Panel.NeedsRedraw = true;
    }

    private void UpdateColumnsVisibility()
    {
        if (level2Panel == null)
        {
            return;
        }
        // The Mp column is hidden when the localizer hides it or when levels are aggregated by
        // price; Value and Total value follow only their localizer keys.
        bool isAgregateByPrice = level2Panel.ZeroPriceLevel == Parties.AggregationMethod.ByPriceLevel;
        level2Panel.SetColumnVisibility(App.Tables.LevelItemColumn.Mp, Localizer.IsHidden("panel.Level2.Source") || isAgregateByPrice);
        level2Panel.SetColumnVisibility(App.Tables.LevelItemColumn.Value, Localizer.IsHidden("panel.level2.value"));
        level2Panel.SetColumnVisibility(App.Tables.LevelItemColumn.TotalValue, Localizer.IsHidden("panel.level2.Total value"));
    }

    /// <summary>
    /// The column manager is not opened while the view is missing.
    /// </summary>
    public override void clickColumnManager(object sender, EventArgs e)
    {
        if (level2Panel == null)
        {
            return;
        }
        base.clickColumnManager(sender, e);
    }

    public override Account GetAccount()
    {
        return selectedAccount;
    }

    public override IInstrument getInstrument()
    {
        return instrument;
    }

    /// <summary>
    /// Rebuilds the Monitor submenu and refreshes the popup's tooltips each time it opens.
    /// </summary>
    private void OnToolBarOpening(object? sender, CancelEventArgs e)
    {
        PrepareMonitorMenu(sender, e);
        ChartActionToolStrip.UpdateTooltips(PopupMenu.Items);
    }

    private void PrepareMonitorMenu(object? sender, EventArgs e)
    {
        try
        {
            // The submenu is emptied and the two add items re-added first on every opening; the
            // key and price sections below are then appended in order.
            List<string> lstMMID = level2Panel.MarketMakerKeys;
            monitorMenuItem.DropDownItems.Clear();
            monitorMenuItem.DropDownItems.Add(addMmidMenuItem);
            monitorMenuItem.DropDownItems.Add(addPriceMenuItem);
            bool itemsVisible = false;
            // With monitored market makers, a separator, a "remove all by MPID" item and one
            // remove item per key (Tag = the key) follow.
            if (lstMMID.Count > 0)
            {
                monitorMenuItem.DropDownItems.Add(new ToolStripSeparator());
                var clearMmidItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.RemoveMonitorAllByMPID"));
                clearMmidItem.Click += removeMMIDAll;
                monitorMenuItem.DropDownItems.Add(clearMmidItem);
                for (int i = 0; i < lstMMID.Count; i++)
                {
                    var tsi = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.RemoveMonitor") + " " + lstMMID[i]);
                    tsi.Tag = lstMMID[i];
                    tsi.Click += removeMMID;
                    monitorMenuItem.DropDownItems.Add(tsi);
                }
            }
            removeMmidMenuItem.Visible = lstMMID.Count > 0;
            if (lstMMID.Count > 0)
            {
                itemsVisible = true;
            }
            string currMMID = level2Panel.LastQuoteSource;

            bool addToMMIDLabel = false;

            // The add-market-maker item is offered only for a non-empty last quote source that
            // isn't monitored yet. Example: keys ["ABC"] and source "XYZ" show "<add label> XYZ"
            // with Tag "$$add$$XYZ".
            if (currMMID != null && currMMID != "")
            {
                if (!level2Panel.MarketMakerKeys.Contains(currMMID))
                {
                    addMmidMenuItem.Text = Charting.Localization2.Translate("panel.Level2.menu.AddMonitor") + " " + currMMID;
                    addMmidMenuItem.Tag = "$$add$$" + currMMID;
                    addMmidMenuItem.Visible = true;
                    itemsVisible = true;
                    addToMMIDLabel = true;
                }
                else
                {
                    addMmidMenuItem.Visible = false;
                }
            }
            else
            {
                addMmidMenuItem.Visible = false;
            }

            // Monitored prices get their own separator, a "remove all by price" item and one
            // remove item per price, with the price boxed as a double in Tag.
            List<double> lstPrices = level2Panel.PriceLevels;
            removePriceMenuItem.DropDownItems.Clear();
            if (lstPrices.Count > 0)
            {
                monitorMenuItem.DropDownItems.Add(new ToolStripSeparator());
                var clearAllMonitor = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.RemoveMonitorAllByPrice"));
                clearAllMonitor.Click += removePriceAll;
                monitorMenuItem.DropDownItems.Add(clearAllMonitor);

                for (int i = 0; i < lstPrices.Count; i++)
                {
                    double val = lstPrices[i];
                    // Prices use the instrument's formatting when the view has an instrument,
                    // otherwise four fixed decimals: 12.5 becomes "12.5000".
                    string priceRenderValue = level2Panel.Instrument2 != null
                        ? level2Panel.Instrument2.formatPrice(val, true)
                        : val.ToString("f4");
                    var tsi = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.RemoveMonitor") + " " + priceRenderValue);
                    tsi.Click += removePrice;
                    tsi.Tag = val;
                    monitorMenuItem.DropDownItems.Add(tsi);
                }
            }
            // The combined "remove all" item appears only when both market makers and prices are
            // monitored.
            if (lstMMID.Count > 0 && lstPrices.Count > 0)
            {
                monitorMenuItem.DropDownItems.Add(new ToolStripSeparator());
                var clearAllItem = new ToolStripMenuItem(Charting.Localization2.Translate("panel.Level2.menu.RemoveMonitorAll"));
                clearAllItem.Click += removeAllMonitors;
                monitorMenuItem.DropDownItems.Add(clearAllItem);
            }
            removePriceMenuItem.Visible = lstPrices.Count > 0;
            if (lstPrices.Count > 0)
            {
                itemsVisible = true;
            }

            double lastBuyPriceFromLevelI = level2Panel.LastClickedPrice;
            bool addToPriceLabel = false;
            // A positive last clicked price that isn't already a monitored level (FindPriceLevel
            // returns a negative index) becomes the add-price item, with the price in Tag for
            // addPrice.
            if (lastBuyPriceFromLevelI > 0)
            {
                if (level2Panel.FindPriceLevel(lastBuyPriceFromLevelI) < 0)
                {
                    string priceRenderValue = level2Panel.Instrument2 != null
                        ? level2Panel.Instrument2.formatPrice(lastBuyPriceFromLevelI, true)
                        : lastBuyPriceFromLevelI.ToString("f4");
                    
                    addPriceMenuItem.Text = Charting.Localization2.Translate("panel.Level2.menu.AddMonitor") + " " + priceRenderValue;
                    addPriceMenuItem.Tag = lastBuyPriceFromLevelI;
                    addPriceMenuItem.Visible = true;
                    itemsVisible = true;
                    addToPriceLabel = true;
                }
                else
                {
                    addPriceMenuItem.Visible = false;
                }
            }
            else
            {
                addPriceMenuItem.Visible = false;
            }

            // When neither add item is shown, a separator directly after the add-price item is
            // removed so the visible list doesn't open with a separator.
            if (!addToMMIDLabel && !addToPriceLabel && monitorMenuItem.DropDownItems.IndexOf(addPriceMenuItem) >= 0)
            {
                int indexOf = monitorMenuItem.DropDownItems.IndexOf(addPriceMenuItem);
                if (monitorMenuItem.DropDownItems.Count > indexOf + 1 && monitorMenuItem.DropDownItems[indexOf + 1] is ToolStripSeparator labelSeparator)
                {
                    monitorMenuItem.DropDownItems.Remove(labelSeparator);
                }
            }
            // The submenu shows only when the localizer doesn't hide it and at least one item was
            // made visible above.
            monitorMenuItem.Visible = !Localizer.IsHidden("panel.Level2.menu.Monitor") & itemsVisible;
        }
        catch (Exception ex)
        {
            // Errors are logged and the submenu stays as far as it was built.
            Utils.LogException(ex, "MarketDepthPanel::popupMenu1_TrackingPopup");
        }
    }

    public override void preparePopup()
    {
        // The filter manager command hidden by jbInit's group is re-shown here each time the popup
        // is prepared.
        base.preparePopup();
        var t = GetMenuCommandById("panel.menu.filter.Manager");
        if (t != null)
        {
            t.Visible = true;
        }
    }

    private void ExportData(App.MutualClosing.ExportStructureType ExportType)
    {
        try
        {
            // Exports only the view's bid table; any failure shows a generic export error with the
            // panel's visible name as title.
            App.MutualClosing.ExportHelper.ShowExportDialog(ExportType, level2Panel.BidsTable, VisName, this, null, false);
        }
        catch
        {

            OrderEntry2.AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("panel.MarketDepthPanel.ErrorExporting"), VisName);
        }
    }

    /// <summary>
    /// Applies edited colour pairs to the view's brushes. Pairs are read as FirstColor = foreground
    /// and SecondColor = background except where noted. One catch around everything means an
    /// exception stops every assignment after it.
    /// </summary>
    public override void CallbackColorProperties(ArrayList properties)
    {
        try
        {
            #region Background
            // Only SecondColor matters here, because ColorProperties builds this item as a
            // single-colour pair with Color.Empty first.
            var bgColorProperties = PropertyItem.Find(properties, "property.backgroundColors");
            if (bgColorProperties != null && bgColorProperties.Value is ColorPair cc)
            {
                level2Panel.TableBackColor = cc.SecondColor;
            }
            #endregion

            #region Grid
            var gridColorProperties = PropertyItem.Find(properties, "property.gridColors");
            if (gridColorProperties != null && gridColorProperties.Value is ColorPair cc1)
            {
                level2Panel.FocusedItemForeColor = cc1.SecondColor;
            }
            #endregion
            // When the combined tier key "property.quotes.tair_color1" is present, each of the
            // five tier colours is applied to the bid and ask layers alike, and the per-side keys
            // are not read.
            var oldBackColorProps = PropertyItem.Find(properties,
                "property.quotes.tair_color1");
            if (oldBackColorProps != null && oldBackColorProps.Value is ColorPair cc2)
            {
                level2Panel.BidLayer0ForeBrush.SetColor(cc2.FirstColor);
                level2Panel.BidLayer0BackBrush.SetColor(cc2.SecondColor);
                level2Panel.AskLayer0ForeBrush.SetColor(cc2.FirstColor);
                level2Panel.AskLayer0BackBrush.SetColor(cc2.SecondColor);

                var oldAltBackColorProps = PropertyItem.Find(
                    properties,
                    "property.quotes.tair_color2");
                if (oldAltBackColorProps != null && oldAltBackColorProps.Value is ColorPair cc3)
                {
                    level2Panel.BidLayer1ForeBrush.SetColor(cc3.FirstColor);
                    level2Panel.BidLayer1BackBrush.SetColor(cc3.SecondColor);
                    level2Panel.AskLayer1ForeBrush.SetColor(cc3.FirstColor);
                    level2Panel.AskLayer1BackBrush.SetColor(cc3.SecondColor);
                }

                var oldAlt2BackColorProps = PropertyItem.Find(
                    properties,
                    "property.quotes.tair_color3");
                if (oldAlt2BackColorProps != null && oldAlt2BackColorProps.Value is ColorPair cc4)
                {
                    level2Panel.BidLayer2ForeBrush.SetColor(cc4.FirstColor);
                    level2Panel.BidLayer2BackBrush.SetColor(cc4.SecondColor);
                    level2Panel.AskLayer2ForeBrush.SetColor(cc4.FirstColor);
                    level2Panel.AskLayer2BackBrush.SetColor(cc4.SecondColor);
                }

                var oldAlt3BackColorProps = PropertyItem.Find(
                    properties,
                    "property.quotes.tair_color4");
                if (oldAlt3BackColorProps != null && oldAlt3BackColorProps.Value is ColorPair cc5)
                {
                    level2Panel.BidLayer3ForeBrush.SetColor(cc5.FirstColor);
                    level2Panel.BidLayer3BackBrush.SetColor(cc5.SecondColor);
                    level2Panel.AskLayer3ForeBrush.SetColor(cc5.FirstColor);
                    level2Panel.AskLayer3BackBrush.SetColor(cc5.SecondColor);
                }

                var oldAlt4BackColorProps = PropertyItem.Find(
                    properties,
                    "property.quotes.tair_color5");
                if (oldAlt4BackColorProps != null && oldAlt4BackColorProps.Value is ColorPair cc6)
                {
                    level2Panel.BidLayer4ForeBrush.SetColor(cc6.FirstColor);
                    level2Panel.BidLayer4BackBrush.SetColor(cc6.SecondColor);
                    level2Panel.AskLayer4ForeBrush.SetColor(cc6.FirstColor);
                    level2Panel.AskLayer4BackBrush.SetColor(cc6.SecondColor);
                }

            }
            else
            {
                // Otherwise the per-side keys from ColorProperties ("quotes.tair_colorN_bids" and
                // "_offers") set bid and ask layers separately; each missing key leaves that layer
                // unchanged.
                var oldBackColorPropsBids = PropertyItem.Find(
                    properties,
                    "quotes.tair_color1_bids");
                if (oldBackColorPropsBids != null && oldBackColorPropsBids.Value is ColorPair cc2bids)
                {
                    level2Panel.BidLayer0ForeBrush.SetColor(cc2bids.FirstColor);
                    level2Panel.BidLayer0BackBrush.SetColor(cc2bids.SecondColor);
                }
                else
                {
                    var backColorProps = PropertyItem.Find(
                        properties,
                        "property.quotes.tair_color1");
                    if (backColorProps != null && backColorProps.Value is ColorPair cc2bidsFallback)
                    {
                        level2Panel.BidLayer0ForeBrush.SetColor(cc2bidsFallback.FirstColor);
                        level2Panel.BidLayer0BackBrush.SetColor(cc2bidsFallback.SecondColor);
                        level2Panel.AskLayer0ForeBrush.SetColor(cc2bidsFallback.FirstColor);
                        level2Panel.AskLayer0BackBrush.SetColor(cc2bidsFallback.SecondColor);
                    }
                }

                var oldAltBackColorPropsBids = PropertyItem.Find(
                    properties,
                    "quotes.tair_color2_bids");
                if (oldAltBackColorPropsBids != null && oldAltBackColorPropsBids.Value is ColorPair cc3bids)
                {
                    level2Panel.BidLayer1ForeBrush.SetColor(cc3bids.FirstColor);
                    level2Panel.BidLayer1BackBrush.SetColor(cc3bids.SecondColor);
                }

                var oldAlt2BackColorPropsBids = PropertyItem.Find(
                    properties,
                    "quotes.tair_color3_bids");
                if (oldAlt2BackColorPropsBids != null && oldAlt2BackColorPropsBids.Value is ColorPair cc4bids)
                {
                    level2Panel.BidLayer2ForeBrush.SetColor(cc4bids.FirstColor);
                    level2Panel.BidLayer2BackBrush.SetColor(cc4bids.SecondColor);
                }

                var oldAlt3BackColorPropsBids = PropertyItem.Find(
                    properties,
                    "quotes.tair_color4_bids");
                if (oldAlt3BackColorPropsBids != null && oldAlt3BackColorPropsBids.Value is ColorPair cc5bids)
                {
                    level2Panel.BidLayer3ForeBrush.SetColor(cc5bids.FirstColor);
                    level2Panel.BidLayer3BackBrush.SetColor(cc5bids.SecondColor);
                }

                var oldAlt4BackColorPropsBids = PropertyItem.Find(
                    properties,
                    "quotes.tair_color5_bids");
                if (oldAlt4BackColorPropsBids != null && oldAlt4BackColorPropsBids.Value is ColorPair cc6bids)
                {
                    level2Panel.BidLayer4ForeBrush.SetColor(cc6bids.FirstColor);
                    level2Panel.BidLayer4BackBrush.SetColor(cc6bids.SecondColor);
                }

                var oldBackColorPropsOffers = PropertyItem.Find(
                    properties,
                    "quotes.tair_color1_offers");
                if (oldBackColorPropsOffers != null && oldBackColorPropsOffers.Value is ColorPair cc2offers)
                {
                    level2Panel.AskLayer0ForeBrush.SetColor(cc2offers.FirstColor);
                    level2Panel.AskLayer0BackBrush.SetColor(cc2offers.SecondColor);
                }

                var oldAltBackColorPropsOffers = PropertyItem.Find(
                    properties,
                    "quotes.tair_color2_offers");
                if (oldAltBackColorPropsOffers != null && oldAltBackColorPropsOffers.Value is ColorPair cc3offers)
                {
                    level2Panel.AskLayer1ForeBrush.SetColor(cc3offers.FirstColor);
                    level2Panel.AskLayer1BackBrush.SetColor(cc3offers.SecondColor);
                }

                var oldAlt2BackColorPropsOffers = PropertyItem.Find(
                    properties,
                    "quotes.tair_color3_offers");
                if (oldAlt2BackColorPropsOffers != null && oldAlt2BackColorPropsOffers.Value is ColorPair cc4offers)
                {
                    level2Panel.AskLayer2ForeBrush.SetColor(cc4offers.FirstColor);
                    level2Panel.AskLayer2BackBrush.SetColor(cc4offers.SecondColor);
                }

                var oldAlt3BackColorPropsOffers = PropertyItem.Find(
                    properties,
                    "quotes.tair_color4_offers");
                if (oldAlt3BackColorPropsOffers != null && oldAlt3BackColorPropsOffers.Value is ColorPair cc5offers)
                {
                    level2Panel.AskLayer3ForeBrush.SetColor(cc5offers.FirstColor);
                    level2Panel.AskLayer3BackBrush.SetColor(cc5offers.SecondColor);
                }

                var oldAlt4BackColorPropsOffers = PropertyItem.Find(
                    properties,
                    "quotes.tair_color5_offers");
                if (oldAlt4BackColorPropsOffers != null && oldAlt4BackColorPropsOffers.Value is ColorPair cc6offers)
                {
                    level2Panel.AskLayer4ForeBrush.SetColor(cc6offers.FirstColor);
                    level2Panel.AskLayer4BackBrush.SetColor(cc6offers.SecondColor);
                }
            }

            // The two monitor pairs each feed two brushes, matching the order in which
            // ColorProperties builds them.
            var tmp = PropertyItem.Find(properties, "property.quotes.monitor_color1");
            if (tmp != null && tmp.Value is ColorPair a)
            {
                level2Panel.BlackBackBrush.SetColor(a.FirstColor);
                level2Panel.NeutralBackBrush.SetColor(a.SecondColor);
            }


            tmp = PropertyItem.Find(properties, "property.quotes.monitor_color2");
            if (tmp != null && tmp.Value is ColorPair b)
            {
                level2Panel.BlackForeBrush.SetColor(b.FirstColor);
                level2Panel.RedBackBrush.SetColor(b.SecondColor);
            }

            // Limit order colours go to the bid order brushes and stop order colours to the ask
            // order brushes, mirroring ColorProperties.
            tmp = PropertyItem.Find(properties, "quotes.LimitOrderColor");
            if (tmp != null && tmp.Value is ColorPair d)
            {
                level2Panel.BidOrderForeBrush.SetColor(d.FirstColor);
                level2Panel.BidOrderBackBrush.SetColor(d.SecondColor);
            }

            tmp = PropertyItem.Find(properties, "quotes.StopOrderColor");
            if (tmp != null && tmp.Value is ColorPair e)
            {
                level2Panel.AskOrderForeBrush.SetColor(e.FirstColor);
                level2Panel.AskOrderBackBrush.SetColor(e.SecondColor);
            }
            
            
            tmp = PropertyItem.Find(properties, "property.Selection");
            if (tmp != null && tmp.Value is ColorPair futureColor)
            {
                level2Panel.FocusedItemColor = futureColor.SecondColor;
            }
            
            // Here FirstColor sets the background brush, because ColorProperties builds this pair
            // as (back, fore); keep both sides in step if that order changes.
            tmp = PropertyItem.Find(properties, "property.quotes.MostSaturatedAskColor");
            if (tmp != null && tmp.Value is ColorPair c)
            {
                level2Panel.MostSaturatedAskBackBrush.SetColor(c.FirstColor);
                level2Panel.MostSaturatedAskForeBrush.SetColor(c.SecondColor);
            }

            tmp = PropertyItem.Find(properties, "property.quotes.MostSaturatedBidColor");
            if (tmp != null && tmp.Value is ColorPair bidSaturated)
            {
                level2Panel.MostSaturatedBidBackBrush.SetColor(bidSaturated.FirstColor);
                level2Panel.MostSaturatedBidForeBrush.SetColor(bidSaturated.SecondColor);
            }

            tmp = PropertyItem.Find(properties, "property.quotes.highlightColor");
            if (tmp != null && tmp.Value is ColorPair highlight)
            {
                level2Panel.NewOrderBackColor.SetColor(highlight.FirstColor);
                level2Panel.NewOrderForeColor.SetColor(highlight.SecondColor);
            }

            tmp = PropertyItem.Find(properties, "quotes.SizeHistogramAskColor");
            if (tmp != null && tmp.Value is ColorPair histogramAsk)
            {
                level2Panel.MostSaturatedAskForeColor.SetColor(histogramAsk.FirstColor);
                level2Panel.MostSaturatedAskBackColor.SetColor(histogramAsk.SecondColor);
            }

            tmp = PropertyItem.Find(properties, "quotes.SizeHistogramBidColor");
            if (tmp != null && tmp.Value is ColorPair histogramBid)
            {
                level2Panel.MostSaturatedBidForeColor.SetColor(histogramBid.FirstColor);
                level2Panel.MostSaturatedBidBackColor.SetColor(histogramBid.SecondColor);
            }

            // The total panel receives the whole list so it can pick out its own properties, which
            // ColorProperties added to the trading group.
            if (level2Panel.TotalPanel != null)
            {
                level2Panel.TotalPanel.callBack(properties);
            }
        }
        catch
        {

            // ignored
        }
    }
    

    /// <summary>
    /// Extends the base colour list with table, tier, monitor and trading items. Visibility depends
    /// on the view's display mode, and SortIndex orders items within their groups.
    /// CallbackColorProperties reads every item back by the same key.
    /// </summary>
    public override ArrayList ColorProperties
    {
        get
        {
            ArrayList tmpColorProperties = base.ColorProperties;

            PropertyItem p;
            // Single-colour pairs carry Color.Empty as the first colour and the real colour as the
            // second; the callback reads SecondColor for them.
            ColorPair cc = new ColorPair(Color.Empty, level2Panel.TableBackColor);
            cc.SetSingleColor(true);
            p = new PropertyItem("property.backgroundColors", cc, 183, "property.colors_param");
            p.Group = tableGroupId;
            p.SortIndex = 0;
            tmpColorProperties.Add(p);

            cc = new ColorPair(Color.Empty, level2Panel.FocusedItemForeColor);
            cc.SetSingleColor(true);
            p = new PropertyItem("property.gridColors", cc, 183, "property.colors_param");
            p.Group = tableGroupId;
            p.SortIndex = 1;
            tmpColorProperties.Add(p);

            cc = new ColorPair(Color.Empty, level2Panel.FocusedItemColor);
            cc.SetSingleColor(true);
            p = new PropertyItem("property.Selection", cc, 183, "property.colors_param");
            p.Group = tableGroupId;
            p.SortIndex = 2;
            tmpColorProperties.Add(p);

            // The side selector (0 bids, 1 offers) shows only in ByPriceLevel mode. Each tier item
            // carries CompareValue 0 or 1 to match it, and DependentNames lists all ten tier items
            // so they are refreshed when the side changes.
            p = new PropertyItem("property.quotes.MDOrderSide", (int)orderSide, 185, "property.colors_param");
            p.SortIndex = 1;
            p.Group = tiersGroupId;
            p.SelectedIndex = 0;
            p.Context = PropertyContext.MarketDepth;
            p.Items = new object[]
            {
                new Utils.ComboItem(Charting.Localization2.Translate("property.quotes.MDOrderSide.Bids"), 0),
                new Utils.ComboItem(Charting.Localization2.Translate("property.quotes.MDOrderSide.Offers"), 1)
            };
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel;
            p.CompareValue = 0;
            p.EditorKind = EditorKind.FirstColumn;
            p.DependentNames = new List<string> { "quotes.tair_color1_bids", "quotes.tair_color2_bids", "quotes.tair_color3_bids", "quotes.tair_color4_bids", "quotes.tair_color5_bids", "quotes.tair_color1_offers", "quotes.tair_color2_offers", "quotes.tair_color3_offers", "quotes.tair_color4_offers", "quotes.tair_color5_offers" };
            tmpColorProperties.Add(p);

            // Bid tier items are visible only in ByPriceLevel mode with the bid side selected;
            // their captions reuse the shared "property.quotes.tair_colorN" texts so both sides
            // read alike.
            cc = new ColorPair(level2Panel.BidLayer0ForeBrush.GetColor(), level2Panel.BidLayer0BackBrush.GetColor());
            p = new PropertyItem("quotes.tair_color1_bids", cc, 183, "property.colors_param");
            p.Caption = Charting.Localization2.Translate("property.quotes.tair_color1");
            p.CompareValue = 0;
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel && orderSide == DepthSide.Bids;
            p.Group = tiersGroupId;
            p.SortIndex = 2;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.BidLayer1ForeBrush.GetColor(), level2Panel.BidLayer1BackBrush.GetColor());
            p = new PropertyItem("quotes.tair_color2_bids", cc, 183, "property.colors_param");
            p.Caption = Charting.Localization2.Translate("property.quotes.tair_color2");
            p.CompareValue = 0;
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel && orderSide == DepthSide.Bids;
            p.Group = tiersGroupId;
            p.SortIndex = 3;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.BidLayer2ForeBrush.GetColor(), level2Panel.BidLayer2BackBrush.GetColor());
            p = new PropertyItem("quotes.tair_color3_bids", cc, 183, "property.colors_param");
            p.Caption = Charting.Localization2.Translate("property.quotes.tair_color3");
            p.CompareValue = 0;
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel && orderSide == DepthSide.Bids;
            p.Group = tiersGroupId;
            p.SortIndex = 4;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.BidLayer3ForeBrush.GetColor(), level2Panel.BidLayer3BackBrush.GetColor());
            p = new PropertyItem("quotes.tair_color4_bids", cc, 183, "property.colors_param");
            p.Caption = Charting.Localization2.Translate("property.quotes.tair_color4");
            p.CompareValue = 0;
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel && orderSide == DepthSide.Bids;
            p.Group = tiersGroupId;
            p.SortIndex = 5;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.BidLayer4ForeBrush.GetColor(), level2Panel.BidLayer4BackBrush.GetColor());
            p = new PropertyItem("quotes.tair_color5_bids", cc, 183, "property.colors_param");
            p.Caption = Charting.Localization2.Translate("property.quotes.tair_color5");
            p.CompareValue = 0;
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel && orderSide == DepthSide.Bids;
            p.Group = tiersGroupId;
            p.SortIndex = 6;
            tmpColorProperties.Add(p);

            // Offer tier items mirror the bid ones with CompareValue 1 and the same SortIndex
            // values, so whichever side is shown occupies the same positions.
            cc = new ColorPair(level2Panel.AskLayer0ForeBrush.GetColor(), level2Panel.AskLayer0BackBrush.GetColor());
            p = new PropertyItem("quotes.tair_color1_offers", cc, 183, "property.colors_param");
            p.Caption = Charting.Localization2.Translate("property.quotes.tair_color1");
            p.CompareValue = 1;
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel && orderSide == DepthSide.Offers;
            p.Group = tiersGroupId;
            p.SortIndex = 2;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.AskLayer1ForeBrush.GetColor(), level2Panel.AskLayer1BackBrush.GetColor());
            p = new PropertyItem("quotes.tair_color2_offers", cc, 183, "property.colors_param");
            p.Caption = Charting.Localization2.Translate("property.quotes.tair_color2");
            p.CompareValue = 1;
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel && orderSide == DepthSide.Offers;
            p.Group = tiersGroupId;
            p.SortIndex = 3;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.AskLayer2ForeBrush.GetColor(), level2Panel.AskLayer2BackBrush.GetColor());
            p = new PropertyItem("quotes.tair_color3_offers", cc, 183, "property.colors_param");
            p.Caption = Charting.Localization2.Translate("property.quotes.tair_color3");
            p.CompareValue = 1;
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel && orderSide == DepthSide.Offers;
            p.Group = tiersGroupId;
            p.SortIndex = 4;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.AskLayer3ForeBrush.GetColor(), level2Panel.AskLayer3BackBrush.GetColor());
            p = new PropertyItem("quotes.tair_color4_offers", cc, 183, "property.colors_param");
            p.Caption = Charting.Localization2.Translate("property.quotes.tair_color4");
            p.CompareValue = 1;
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel && orderSide == DepthSide.Offers;
            p.Group = tiersGroupId;
            p.SortIndex = 5;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.AskLayer4ForeBrush.GetColor(), level2Panel.AskLayer4BackBrush.GetColor());
            p = new PropertyItem("quotes.tair_color5_offers", cc, 183, "property.colors_param");
            p.Caption = Charting.Localization2.Translate("property.quotes.tair_color5");
            p.CompareValue = 1;
            p.IsVisible = level2Panel.DisplayMode == DepthMode.ByPriceLevel && orderSide == DepthSide.Offers;
            p.Group = tiersGroupId;
            p.SortIndex = 6;
            tmpColorProperties.Add(p);

            // The saturation colours show only in the RelativeToVolume, ByUpdateTime and
            // StepToMaxVolume display modes.
            cc = new ColorPair(level2Panel.MostSaturatedAskBackBrush.GetColor(), level2Panel.MostSaturatedAskForeBrush.GetColor());
            p = new PropertyItem("property.quotes.MostSaturatedAskColor", cc, 183, "property.colors_param");
            p.CompareValue = new int[] { 1, 3, 2 };
            p.IsVisible = level2Panel.DisplayMode == DepthMode.RelativeToVolume ||
                          level2Panel.DisplayMode == DepthMode.ByUpdateTime ||
                          level2Panel.DisplayMode == DepthMode.StepToMaxVolume;
            p.Group = tiersGroupId;
            p.SortIndex = 7;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.MostSaturatedBidBackBrush.GetColor(), level2Panel.MostSaturatedBidForeBrush.GetColor());
            p = new PropertyItem("property.quotes.MostSaturatedBidColor", cc, 183, "property.colors_param");
            p.CompareValue = new int[] { 1, 3, 2 };
            p.IsVisible = level2Panel.DisplayMode == DepthMode.RelativeToVolume ||
                          level2Panel.DisplayMode == DepthMode.ByUpdateTime ||
                          level2Panel.DisplayMode == DepthMode.StepToMaxVolume;
            p.Group = tiersGroupId;
            p.SortIndex = 8;
            tmpColorProperties.Add(p);

            // Histogram colours show only in SizeHistogram mode.
            cc = new ColorPair(level2Panel.MostSaturatedAskForeColor.GetColor(), level2Panel.MostSaturatedAskBackColor.GetColor());
            p = new PropertyItem("quotes.SizeHistogramAskColor", cc, 183, "property.colors_param");
            p.CompareValue = new int[] { 7 };
            p.IsVisible = level2Panel.DisplayMode == DepthMode.SizeHistogram;
            p.Group = tiersGroupId;
            p.SortIndex = 9;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.MostSaturatedBidForeColor.GetColor(), level2Panel.MostSaturatedBidBackColor.GetColor());
            p = new PropertyItem("quotes.SizeHistogramBidColor", cc, 183, "property.colors_param");
            p.CompareValue = new int[] { 7 };
            p.IsVisible = level2Panel.DisplayMode == DepthMode.SizeHistogram;
            p.Group = tiersGroupId;
            p.SortIndex = 10;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.NewOrderBackColor.GetColor(), level2Panel.NewOrderForeColor.GetColor());
            p = new PropertyItem("property.quotes.highlightColor", cc, 183, "property.colors_param");
            p.Group = tiersGroupId;
            p.SortIndex = 12;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.BlackBackBrush.GetColor(), level2Panel.NeutralBackBrush.GetColor());
            p = new PropertyItem("property.quotes.monitor_color1", cc, 183, "property.colors_param");
            p.Group = monitorsGroupId;
            p.SortIndex = 0;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.BlackForeBrush.GetColor(), level2Panel.RedBackBrush.GetColor());
            p = new PropertyItem("property.quotes.monitor_color2", cc, 183, "property.colors_param");
            p.SortIndex = 1;
            p.Group = monitorsGroupId;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.BidOrderForeBrush.GetColor(), level2Panel.BidOrderBackBrush.GetColor());
            p = new PropertyItem("quotes.LimitOrderColor", cc, 183, "property.colors_param");
            p.Group = tradingGroupId;
            p.SortIndex = 4;
            tmpColorProperties.Add(p);

            cc = new ColorPair(level2Panel.AskOrderForeBrush.GetColor(), level2Panel.AskOrderBackBrush.GetColor());
            p = new PropertyItem("quotes.StopOrderColor", cc, 183, "property.colors_param");
            p.Group = tradingGroupId;
            p.SortIndex = 5;
            tmpColorProperties.Add(p);

            // The total panel's own properties are moved into the trading group before being
            // added.
            if (DepthView.TotalPanel != null)
            {
                var tclps = DepthView.TotalPanel.Properties;
                foreach (PropertyItem tclp in tclps)
                {
                    tclp.Group = tradingGroupId;
                }
                tmpColorProperties.AddRange(tclps);
            }

            return tmpColorProperties;
        }
    }

    /// <summary>
    /// This string keys the template lookups in ResetToDefaults and the "name" attribute written by
    /// XmlSettings.
    /// </summary>
    public override string ToString()
    {
        return "LEVEL2PANEL";
    }

    public override void SymbolLinking_In(InstrumentDescription? newName, App.Panels.ApplicationPanelBase? app = null)
    {
        // The base handles the link first; the header bar then shows the new symbol.
        base.SymbolLinking_In(newName, app);

        if (level2Panel != null && level2Panel.HeaderBar != null)
        {
            level2Panel.HeaderBar.SetSymbol(newName);
        }
    }

    /// <summary>
    /// Unsubscribes the handlers added in the constructor and jbInit, disposes the view and clears
    /// the menu fields, then stops VWAP and runs base.destroy. Everything sits in one try with an
    /// empty catch, so an exception part way skips the remaining steps, base.destroy included.
    /// </summary>
    public override void destroy()
    {
        try
        {
            if (PopupMenu != null)
            {
                PopupMenu.Opening -= OnToolBarOpening;
            }
            if (level2Panel != null)
            {
                level2Panel.DropOperation -= list1_DropOperation;
                level2Panel.SymbolPriceClicked -= OnSymbolPriceClicked;
                level2Panel.TableSelectionChanged -= OnTableSelectionChanged;
                level2Panel.TableScrolled -= OnTableScrolled;
                if (level2Panel.HeaderBar != null)
                {
                    level2Panel.HeaderBar.SymbolChanged -= OnSymbolChanged;
                    level2Panel.HeaderBar.AccountChanged -= OnAccountChanged;
                    level2Panel.HeaderBar.DragEnter -= InstrCombo_DragEnter;
                    level2Panel.HeaderBar.DragDrop -= InstrCombo_DragDrop;
                }
                if (level2Panel.OrderEntryPanel != null)
                {
                    level2Panel.OrderEntryPanel.OrderTypeChanged -= OnOrderTypeChanged;
                }
                level2Panel.Dispose();
                level2Panel = null;
            }
            if (addMmidMenuItem != null)
            {
                // Removal works with a new delegate because delegates for the same instance method
                // compare equal.
                addMmidMenuItem.Click -= new System.EventHandler(addMMID);
                addMmidMenuItem = null;
            }
            if (addPriceMenuItem != null)
            {
                addPriceMenuItem.Click -= new System.EventHandler(addPrice);
                addPriceMenuItem = null;
            }
            removeMmidMenuItem = null;
            removePriceMenuItem = null;
            StopVwap();
            base.destroy();
        }
        catch { }
    }

    /// <summary>
    /// Adds appearance, persistence and behaviour items to the base properties. Items in the
    /// "property.hidden" category carry state that callBack reads back by key, so a renamed key
    /// must change in both places.
    /// </summary>
    public override ArrayList Properties
    {
        get
        {
            ArrayList myProperties = base.Properties;
            PropertyItem p;
            if (level2Panel.Font != null)
            {
                // Font, autosize and grid style are offered only when the view has a font.
                p = new PropertyItem("Font", level2Panel.TableFont, 26, "property.appearance");
                p.SortIndex = -5;
                myProperties.Add(p);

                myProperties.Add(new PropertyItem("property.autosize", DepthView.AutoSize, 4, "property.hidden"));

                p = new PropertyItem("property.gridShow", (int)DepthView.TableMode, 185, "property.appearance");
                p.SortIndex = -4;
                p.Items = new object[] {
                    new Utils.ComboItem(Charting.Localization2.Translate("property.gridType.none"), (int)QuickTableControls.CellBorderStyle2.None),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.gridType.all"), (int)QuickTableControls.CellBorderStyle2.All),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.gridType.vertical"), (int)QuickTableControls.CellBorderStyle2.Vertical),
                    new Utils.ComboItem(Charting.Localization2.Translate("property.gridType.horisontal"), (int)QuickTableControls.CellBorderStyle2.Horizontal)};
                myProperties.Add(p);
            }
            PropertyItem lots;
            lots = new PropertyItem("LotsMode", (int)LotsMode, 185, "property.appearance");
            lots.SortIndex = -3;
            // The General label names the current unit, lots or real size, depending on the
            // session's IsQuantityInLots setting.
            lots.Items = new object[] {
                new Utils.ComboItem(Localizer.GetString("MDLotsMode.General", new[] { Core.GetSettings().IsQuantityInLots ? Charting.Localization2.Translate("MDLotsMode.General.lots") : Charting.Localization2.Translate("MDLotsMode.General.real size") }, null),
                                              (int)LotsMode.General),
                new Utils.ComboItem(Charting.Localization2.Translate("MDLotsMode.Lots"), (int)LotsMode.Lots),
                new Utils.ComboItem(Charting.Localization2.Translate("MDLotsMode.RealSize"), (int)LotsMode.RealSize)};
            myProperties.Add(lots);
            PropertyItem ptrecis;
            // One editor combines the RoundLots flag with the precision; callBack reads IsChecked
            // and Amount back from it.
            ptrecis = new PropertyItem(
            	"property.RoundedLotsPrecision", new RoundingSetting(RoundLots, (double)LotsPrecision),
            	186, "property.appearance");
            ptrecis.SortIndex = -2;
            ptrecis.Increment = 1d;
            ptrecis.MinValue = 0d;
            ptrecis.MaxValue = 10d;
            ptrecis.DecimalPlaces = 0;
            myProperties.Add(ptrecis);

            myProperties.Add(new PropertyItem("koefRightPanelWidth", rightPanelWidthRatio, 1, "property.hidden"));

            if (level2Panel != null)
            {
                // The mirror flag is also re-applied in AfterAppluColumnPropertiesCallback.
                PropertyItem MirrorShowProperty = new PropertyItem("property.MirrorShow", level2Panel.IsRightAlignedAsks, 4, "property.appearance");
                MirrorShowProperty.SortIndex = 20;
                myProperties.Add(MirrorShowProperty);
            }

            if (level2Panel != null && !Localizer.IsHidden("MarketDepth.AggregateMethod"))
            {
                // Combo values 0 and 1 are sent back to callBack, which casts them to the
                // aggregation enum and treats any undefined value as 1.
                PropertyItem aggregateByPriceOrOrdersProperty = new PropertyItem(
                    "MarketDepth.AggregateMethod", (int)level2Panel.ZeroPriceLevel, 185, "property.appearance")
                {
                    SelectedIndex = 0,
                };
                aggregateByPriceOrOrdersProperty.SortIndex = 15;
                aggregateByPriceOrOrdersProperty.Items = new object[]
                {
                    new Utils.ComboItem(Charting.Localization2.Translate("MarketDepth.AggregateMethod.ByPriceLVL"), 0),
                    new Utils.ComboItem(Charting.Localization2.Translate("MarketDepth.AggregateMethod.None"), 1)
                };

                // The highlight item depends on this one because its Enabled state (set below)
                // comes from the aggregation method.
                aggregateByPriceOrOrdersProperty.DependentNames.AddRange(["property.marketDepth.highlightNewOrder"]);
                myProperties.Add(aggregateByPriceOrOrdersProperty);
            }


            myProperties.Add(new PropertyItem("VertScrollShow", vertScrollVisible, 4, "property.hidden"));
            myProperties.Add(new PropertyItem("IsVisibleQuotes", QuotesVisible, 4, "property.hidden"));
            // Both condition lists are also stored as serialized strings; callBack restores them
            // from these unless a whole-row display mode was just chosen.
            myProperties.Add(new PropertyItem("MarketDepth.VolumeCondition.Serialize", SettingsSerialization.SettingsSerializer.Serialize(VolumeConditions), 3, "property.hidden"));
            
            myProperties.Add(new PropertyItem("MarketDepth.SourceCondition.Serialize", SettingsSerialization.SettingsSerializer.Serialize(sourceConditionList), 3, "property.hidden"));


            // The symbol is stored as a formatted description, which callBack parses back with
            // ParseDescription.
            myProperties.Add(new PropertyItem("symbol", level2Panel.HeaderBar.LookupPopup != null ? CachedInstrument.FormatDescription(
                level2Panel.HeaderBar.LookupPopup.Description) : "", 3, "property.hidden"));
            // With a selected account its login is stored; otherwise the selector's SelectedItems
            // object is, and callBack applies the value only when it is a non-empty string.
            myProperties.Add(new PropertyItem("account", selectedAccount == null
                                                                            ? (object)level2Panel.HeaderBar.AccountSelector.SelectedItems
                                                                            : selectedAccount.AccountLogin, 3, "property.hidden"));

            PropertyItem tmp = new PropertyItem("property.MarketDepth.ColoringMethod", (int)level2Panel.DisplayMode, 185, "property.colors_param");
            var lstCb = new List<Utils.ComboItem>
            {
                new(Charting.Localization2.Translate("MarketDepthPanel.ColoringMethod.ByPriceLVL"), (int)DepthMode.ByPriceLevel),
                new(Charting.Localization2.Translate("MarketDepthPanel.ColoringMethod.RelativeToVolume"), (int)DepthMode.RelativeToVolume),
                new(Charting.Localization2.Translate("MarketDepthPanel.ColoringMethod.StepToMaxVolume"), (int)DepthMode.StepToMaxVolume),
                new(Charting.Localization2.Translate("MarketDepthPanel.ColoringMethod.ByUpdateTime"), (int)DepthMode.ByUpdateTime),
                new(Charting.Localization2.Translate("MarketDepthPanel.ColoringMethod.SizeHistogram"), (int)DepthMode.SizeHistogram)
            };
            // The source-and-volume option is listed only when IsSourceColoringAvailable allows it
            // for the current instrument.
            if (IsSourceColoringAvailable(instrument))
            {
                lstCb.Add(new(Charting.Localization2.Translate("MarketDepthPanel.ColoringMethod.BySorceAndVolumeConditions"), (int)DepthMode.BySourceAndVolumeConditions));
            }
            
            tmp.Items = lstCb.Cast<object>().ToArray();
            tmp.EditorKind = EditorKind.FirstColumn;
            // These items change visibility with the display mode, so they are listed as
            // dependents to be refreshed when it changes.
            tmp.DependentNames.AddRange([
                "property.quotes.MDOrderSide",
                "property.quotes.MostSaturatedAskColor",
                "property.quotes.MostSaturatedBidColor",
                "property.quotes.StepToMaxVolume",
                "property.MarketDepth.VolumeCondition",
                "property.MarketDepth.VolumeCondition.ColorWholeRow",
                "property.MarketDepth.SourceCondition",
                "property.MarketDepth.SourceCondition.ColorWholeRow",
                "quotes.SizeHistogramAskColor",
                "quotes.SizeHistogramBidColor",
                ]);
            tmp.Group = tiersGroupId;
            tmp.SortIndex = 0;

            myProperties.Add(tmp);

            // Converting through decimal keeps small volumes in plain digits: 1E-05 as a double
            // becomes "0.00001". The validator then requires a value of at least 0.00000001 and a
            // multiple of it.
            tmp = new PropertyItem("property.quotes.StepToMaxVolume", Convert.ToDecimal(level2Panel.FixedVolume).ToString(),
                3, "property.colors_param");
            tmp.CompareValue = 2;
            tmp.IsVisible = level2Panel.DisplayMode == DepthMode.StepToMaxVolume;
            tmp.Group = tiersGroupId;
            tmp.SortIndex = 13;
            tmp.MinValue = 0.00000001;
            tmp.Validator = ValidateNumericProperty;
            myProperties.Add(tmp);

            // Source and volume conditional coloring
            List<Condition<string>> sourceConditions = [];
            // The editor works on clones, so the live conditions change only when callBack copies
            // the edited list back.
            sourceConditionList.ForEach(sc => sourceConditions.Add(sc.GetClone()));
            tmp = new PropertyItem("property.MarketDepth.SourceCondition", new AccountSelection.SourceConditionsList(sourceConditions) { MarketMakers = level2Panel?.GetMarketMakers() },
                211, "property.colors_param");
            tmp.CompareValue = 6;
            tmp.IsVisible = level2Panel != null &&
                            level2Panel.DisplayMode == DepthMode.BySourceAndVolumeConditions;
            tmp.Group = tiersGroupId;
            tmp.Context = PropertyContext.Conditions;
            tmp.SortIndex = 7;
            myProperties.Add(tmp);

            // The two whole-row options exclude each other: each is disabled while the other is on
            // and names the other as its dependent.
            tmp = new PropertyItem("property.MarketDepth.SourceCondition.ColorWholeRow", sourceConditionWholeRow, 4, "property.colors_param");
            tmp.CompareValue = 6;
            tmp.IsVisible = level2Panel.DisplayMode == DepthMode.BySourceAndVolumeConditions;
            tmp.Enabled = !volumeConditionWholeRow;
            tmp.Group = tiersGroupId;
            tmp.SortIndex = 8;
            tmp.DependentNames = ["property.MarketDepth.VolumeCondition.ColorWholeRow"];
            tmp.IsMutuallyExclusive = true;

            myProperties.Add(tmp);


            List<Condition<double>> volumeConditions = [];
            VolumeConditions.ForEach(vc => volumeConditions.Add(vc.GetClone()));
            tmp = new PropertyItem("property.MarketDepth.VolumeCondition", new AccountSelection.VolumeConditionsList(volumeConditions), 211, "property.colors_param");
            tmp.CompareValue = 6;
            tmp.IsVisible = level2Panel.DisplayMode == DepthMode.BySourceAndVolumeConditions;
            tmp.Group = tiersGroupId;
            tmp.Context = PropertyContext.Conditions;
            tmp.SortIndex = 9;
            myProperties.Add(tmp);

            tmp = new PropertyItem("property.MarketDepth.VolumeCondition.ColorWholeRow", volumeConditionWholeRow, 4, "property.colors_param");
            tmp.CompareValue = 6;
            tmp.IsVisible = level2Panel.DisplayMode == DepthMode.BySourceAndVolumeConditions;
            tmp.Enabled = !sourceConditionWholeRow;
            tmp.Group = tiersGroupId;
            tmp.SortIndex = 10;
            tmp.DependentNames = ["property.MarketDepth.SourceCondition.ColorWholeRow"];
            tmp.IsMutuallyExclusive = true;

            myProperties.Add(tmp);

            // Highlighting new orders can be switched only when aggregation is None.
            tmp = new PropertyItem("property.marketDepth.highlightNewOrder", level2Panel.ShowTimeHighlight, 4, "property.appearance");
            tmp.CompareValue = 1;
            tmp.Enabled = level2Panel.ZeroPriceLevel == Parties.AggregationMethod.None;
            tmp.SortIndex = 18;
            myProperties.Add(tmp);

            tmp = new PropertyItem("property.MD.ShowOwnOrders", level2Panel.IsRefreshPending, 4, "property.appearance");
            tmp.SortIndex = 23;
            myProperties.Add(tmp);


            // The interpolation yields "#0#" plus the group title, the same "#n#" pattern as the
            // constructor's group ids.
            string id = $"#{0}#{Charting.Localization2.Translate("property.OrderQtyHotkeyGroup")}";
            // One text item per working quantity, named "property.WorkingQty0",
            // "property.WorkingQty1", and so on, with 1-based captions; callBack writes them back
            // by the same index.
            for (int i = 0; i < workingQuantities.Count; i++)
            {
                tmp = new PropertyItem("property.WorkingQty" + i.ToString(), workingQuantities[i].ToString(), 3, "Market depth Additional");
                tmp.Group = id;
                tmp.SortIndex = i + 1;
                tmp.MinValue = 1d;
                tmp.Caption = $"{Charting.Localization2.Translate("property.WorkingQty")}{i + 1}";
                tmp.Validator = ValidateNumericProperty;
                myProperties.Add(tmp);
            }

            id = $"#{1}#{Charting.Localization2.Translate("property.autoSubstitutionParamsGroup")}";
            tmp = new PropertyItem("property.MD.AutoSubOrderPrice", level2Panel.IsSymbolPriceClickEnabled, 4, "Market depth Additional");
            tmp.Group = id;
            myProperties.Add(tmp);

            // The VWAP interval item exists only when the user may use the VWAP function.
            if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VWAP"))
            {
                id = $"#{2}#{"VWAP"}";
                tmp = new PropertyItem("property.MD.VWAP.TimeInterval", vwapInterval, 212, "Market depth Additional");
                tmp.SortIndex = 0;
                tmp.Group = id;
                myProperties.Add(tmp);
            }

            // Tab order
            tmp = new PropertyItem("Tab Order", null, 214, "Tab Order");
            // The tab order editor receives the manager's current list; callBack passes the edited
            // properties to LoadTabProperties.
            tmp.DisplayValue = "";
            tmp.Items = [
                tabOrderManager.TabOrderList
                ];
            myProperties.Add(tmp);

            return myProperties;
        }
    }


    /// <summary>
    /// Accepts a value that parses to a number, is not below the property's minimum and, when the
    /// minimum is non-zero, is an exact multiple of it. Example: with minimum 1, "2.5" leaves a
    /// remainder of 0.5 and is refused, while "3" passes.
    /// </summary>
    public static bool ValidateNumericProperty(global::Charting.DynProperty dp, object o, out string err)
    {
        double dv = 0;
        try
        {
            // A parse exception and a NaN result give the same message naming the property.
            dv = Utils.ParseNumber(o.ToString());
            if (double.IsNaN(dv))
            {
                err = Localizer.GetString("marketDepth.properties.Could not parse value of '{1}'", new[] { dp.GetDisplayName() }, null);
                return false;
            }
        }
        catch (Exception)
        {
            err = Localizer.GetString("marketDepth.properties.Could not parse value of '{1}'", new[] { dp.GetDisplayName() }, null);
            return false;
        }
        // The error text formats the minimum with as many decimals as the minimum itself carries.
        int decimals = Utils.CountDecimals(new decimal(dp.GetMinimum()), 20);
        string numFormat = "N" + decimals;
        if (dv < dp.GetMinimum())
        {
            err = (Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueLessMin") + " " + dp.GetMinimum().ToString(numFormat));
            return false;
        }
        // The remainder is taken in decimal, so minimums such as 0.00000001 are checked exactly
        // rather than with binary rounding.
        if (dp.GetMinimum() != 0 && (decimal)dv % new decimal(dp.GetMinimum()) != decimal.Zero)
        {
            err = (Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueNotMultiple") + dp.GetMinimum().ToString(numFormat));
            return false;
        }
        err = "";
        return true;
    }

    public static bool ValidateDecimalProperty(global::Charting.DynProperty dp, object o, out string err)
    {
        // Runs the numeric checks first, then requires that decimal.TryParse also accepts the
        // text, so a value must pass both parsers.
        if (!ValidateNumericProperty(dp, o, out err))
        {
            return false;
        }
        try
        {
            if (!decimal.TryParse(o.ToString(), out _))
            {
                err = Localizer.GetString("marketDepth.properties.Could not parse value of '{1}'", new[] { dp.GetDisplayName() }, null);
                return false;
            }
        }
        catch
        {
            err = Localizer.GetString("marketDepth.properties.Could not parse value of '{1}'", new[] { dp.GetDisplayName() }, null);
            return false;
        }
        err = "";
        return true;
    }
    /// <summary>
    /// Applies an edited property list. IsBusy stays set until the finally block, and a redraw is
    /// flagged afterwards. Most groups of assignments have their own catch, so a bad value skips
    /// the rest of its group only; the outer catch covers the remaining steps.
    /// </summary>
    public override void callBack(ArrayList properties)
    {
        level2Panel.IsBusy = true;
        InstrumentDescription? newInstrument = null;

        try
        {
            if (level2Panel.HeaderBar != null)
            {
                // Symbol and account are applied to the header bar before base.callBack runs; a
                // description that fails to parse leaves the header unchanged.
                var tmpProperty = PropertyItem.Find(properties, "symbol");

                if (tmpProperty != null && tmpProperty.Value is string str)
                {
                    newInstrument = CachedInstrument.ParseDescription(
                        str);
                    if (newInstrument != null)
                        level2Panel.HeaderBar.InstrumentDescription = newInstrument;
                }
                tmpProperty = PropertyItem.Find(properties, "account");
                if (tmpProperty != null && tmpProperty.Value is string acc)
                {
                    if (acc.Length > 0)
                        level2Panel.HeaderBar.AccountLogin = acc;
                }
            }
            base.callBack(properties);

            try
            {
                // The lots mode may arrive as an int or as text. Text that int.Parse rejects
                // throws, and the group's catch then skips the precision, font, grid and autosize
                // steps below.
                var value = PropertyItem.GetValue(properties, "LotsMode");
                int tmpValue = (int)LotsMode;
                if (value is int i32)
                    tmpValue = i32;
                else if (value is string s)
                {
                    tmpValue = int.Parse(s);
                }

                LotsMode = (LotsMode)tmpValue;

                var prop = PropertyItem.Find(
                    properties,
                	"property.RoundedLotsPrecision");
                if (prop != null)
                {
                    RoundLots = ((RoundingSetting)prop.Value).IsChecked;
                    LotsPrecision = (int)((RoundingSetting)prop.Value).Amount; // the precision value of "property.RoundedLotsPrecision"
                }

                PropertyItem fontProp = null;
                if (level2Panel != null)
                {
                    fontProp = PropertyItem.Find(properties, "Font");
                    if (fontProp != null)
                    {
                        level2Panel.TableFont = (System.Drawing.Font)fontProp.Value;
                    }

                    fontProp = PropertyItem.Find(properties, "property.gridShow");
                    if (fontProp != null)
                    {
                        // The grid style keeps its current value unless the item holds an int or
                        // text.
                        int tmpVal = (int)DepthView.TableMode;
                        if (fontProp.Value is int v)
                            tmpVal = v;
                        else if (fontProp.Value is string str)
                        {
                            tmpVal = int.Parse(str);
                        }

                        DepthView.TableMode = (QuickTableControls.CellBorderStyle2)tmpVal;
                    }

                    fontProp = PropertyItem.Find(properties, "property.autosize");
                    if (fontProp != null)
                    {
                        level2Panel.AutoSize = (bool)fontProp.Value;
                    }
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                PropertyItem p;
                // The unboxing cast needs a boxed double, as Properties stores it.
                p = PropertyItem.Find(properties, "koefRightPanelWidth");
                if (p != null)
                {
                    rightPanelWidthRatio = (double)p.Value;
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                PropertyItem p = PropertyItem.Find(properties,
                                                                      "MarketDepth.AggregateMethod");

                if (p != null)
                {
                    // Starts at -1 so a value that is neither an int nor numeric text ends as 1.
                    // Example: "7", if it isn't a defined member, also becomes 1.
                    int value = -1;
                    if (p.Value is int result)
                    {
                        value = result;
                    }
                    else if (p.Value is string strIndex)
                    {
                        if (int.TryParse(strIndex, out result))
                        {
                            value = result;
                        }
                    }
                    level2Panel.ZeroPriceLevel = (Parties.AggregationMethod)(Enum.IsDefined(typeof(Parties.AggregationMethod), value) ? value : 1);

                    UpdateColumnsVisibility();
                }

                bool is_coloring_by_cond = false;
                p = PropertyItem.Find(
                    properties, "property.MarketDepth.ColoringMethod");
                if (p != null)
                {
                    DepthMode tmpcpt = (DepthMode)Convert.ToInt32(p.Value);
                    // Condition-based modes fall back to ByPriceLevel when source colouring isn't
                    // available. The check uses the current instrument, or the newly parsed symbol
                    // looked up in the instrument cache.
                    if ((tmpcpt == DepthMode.BySourceConditionsWholeRow || tmpcpt == DepthMode.ByVolumeConditionsWholeRow || tmpcpt == DepthMode.BySourceAndVolumeConditions) 
                        && !IsSourceColoringAvailable(instrument ??
                                                      global::Charting.UserSession.Current.GetInstrumentCache().
                                                      FindInstrument(newInstrument)))
                    {
                        level2Panel.DisplayMode = DepthMode.ByPriceLevel;
                    }
                    else
                    {
                        // The whole-row modes are stored as BySourceAndVolumeConditions plus one
                        // whole-row flag. Example: BySourceConditionsWholeRow sets
                        // sourceConditionWholeRow true and volumeConditionWholeRow false.
                        if (tmpcpt == DepthMode.BySourceConditionsWholeRow || tmpcpt == DepthMode.ByVolumeConditionsWholeRow)
                        {
                            is_coloring_by_cond = true;
                            level2Panel.DisplayMode = DepthMode.BySourceAndVolumeConditions;
                            sourceConditionWholeRow = tmpcpt == DepthMode.BySourceConditionsWholeRow;
                            volumeConditionWholeRow = tmpcpt == DepthMode.ByVolumeConditionsWholeRow;
                        }
                        else
                        {
                            level2Panel.DisplayMode = tmpcpt;
                        }
                    }
                }


                p = PropertyItem.Find(properties, "property.quotes.StepToMaxVolume");
                if (p != null)
                {
                    // The value is parsed from its text form, matching how Properties stores it as
                    // a decimal string.
                    level2Panel.FixedVolume = Utils.ParseNumber(
                        (p.Value).ToString());
                }

                // The serialized lists are read only when the mode wasn't a whole-row one; a
                // string that fails to deserialize leaves the current list in place.
                if (!is_coloring_by_cond)
                {
                    p = PropertyItem.Find(properties, "MarketDepth.VolumeCondition.Serialize");
                    if (p != null)
                    {
                        try
                        {
                            var d = SettingsSerialization.SettingsSerializer.Deserialize<List<Condition<double>>>((p.Value).ToString());
                            if (d != null)
                            {
                                List<Condition<double>> newConditions = [];
                                d.ForEach(c => newConditions.Add(c.GetClone()));
                                // The clones go through the VolumeConditions setter, which puts
                                // them in its fixed order.
                                VolumeConditions = newConditions;
                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }

                    p = PropertyItem.Find(properties, "MarketDepth.SourceCondition.Serialize");
                    if (p != null)
                    {
                        try
                        {
                            var d = SettingsSerialization.SettingsSerializer.Deserialize<List<Condition<string>>>((p.Value).ToString());
                            if (d != null)
                            {
                                sourceConditionList = [];
                                d.ForEach(c => sourceConditionList.Add(c.GetClone()));
                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }
                    }
                }

                // The list editor runs after the serialized strings, so an edited list replaces
                // what was deserialized above.
                p = PropertyItem.Find(properties, "property.MarketDepth.VolumeCondition");
                if (p != null)
                {
                    var cl = p.Value as AccountSelection.VolumeConditionsList;
                    if (cl != null)
                    {
                        List<Condition<double>> newConditions = [];
                        cl.Conditions.ForEach(c => newConditions.Add(c.GetClone()));
                        VolumeConditions = newConditions;
                    }
                }
                p = PropertyItem.Find(properties, "property.MarketDepth.SourceCondition");
                if (p != null)
                {
                    var cl = p.Value as AccountSelection.SourceConditionsList;
                    if (cl != null)
                    {
                        sourceConditionList = [];
                        cl.Conditions.ForEach(c => sourceConditionList.Add(c.GetClone()));
                    }
                }

                // Skipped after a whole-row mode so the flags just derived from that mode are not
                // overwritten by the stored check boxes.
                if (!is_coloring_by_cond)
                {
                    p = PropertyItem.Find(properties, "property.MarketDepth.VolumeCondition.ColorWholeRow");
                    if (p != null)
                    {
                        volumeConditionWholeRow = (bool)p.Value;
                    }

                    p = PropertyItem.Find(properties, "property.MarketDepth.SourceCondition.ColorWholeRow");
                    if (p != null)
                    {
                        sourceConditionWholeRow = (bool)p.Value;
                    }
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                PropertyItem scrollProp = PropertyItem.Find(properties, "VertScrollShow");
                if (scrollProp != null)
                {
                    VertScrollVisible = (bool)scrollProp.Value;
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                PropertyItem visiblePriceProp = PropertyItem.Find(properties, "IsVisibleQuotes");
                if (visiblePriceProp != null)
                {
                    QuotesVisible = (bool)visiblePriceProp.Value;
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                PropertyItem p = PropertyItem.Find(properties, "property.marketDepth.highlightNewOrder");
                if (p != null)
                {
                    level2Panel.ShowTimeHighlight = (bool)p.Value;
                }
            }
            catch
            {
                // ignored
            }

            try
            {
                PropertyItem p = PropertyItem.Find(
                    properties, "property.MD.ShowOwnOrders");
                if (p != null && p.Value is bool b)
                {
                    level2Panel.IsRefreshPending = b;
                }
            }
            catch
            {
                // ignored
            }


            PropertyItem p2 = PropertyItem.Find(properties, "property.MirrorShow");
            if (p2 != null && level2Panel != null)
            {
                level2Panel.IsRightAlignedAsks = (bool)p2.Value;
            }

            // Each working quantity is read by index from its text item; the text must be a string
            // for the cast to succeed.
            for (int i = 0; i < workingQuantities.Count; i++)
            {
                p2 = PropertyItem.Find(properties, "property.WorkingQty" + i.ToString());
                if (p2 != null && p2.Value != null)
                {
                    workingQuantities[i] = Utils.ParseNumber((string)p2.Value);
                }

            }
            // Snapshots are taken before and after the interval is applied, and VWAP restarts only
            // when they differ by Equals, so unrelated edits don't restart the calculator.
            var oldVWAPSettings = GetVWAPSettings();
            p2 = PropertyItem.Find(properties, "property.MD.VWAP.TimeInterval");
            if (p2 != null)
            {
                vwapInterval = (Charting.Interval<TimeSpan>)p2.Value;
            }

            var currentVWAPSettings = GetVWAPSettings();

            if (!oldVWAPSettings.Equals(currentVWAPSettings))
            {
                RestartVwap();
            }

            p2 = PropertyItem.Find(properties, "property.MD.AutoSubOrderPrice");
            if (p2 != null)
            {
                level2Panel.IsSymbolPriceClickEnabled = (bool)p2.Value;
            }
            // Tab order edits are applied last.
            tabOrderManager.LoadTabProperties(properties);
        }
        catch
        {
            // ignored
        }
        finally
        {
            // The busy flag is cleared even when an exception reached the outer catch.
            level2Panel.IsBusy = false;
        }
        level2Panel.NeedsRedraw = true;
    }

    /// <summary>
    /// Re-applies the mirror setting after column properties have been applied, using the same key
    /// as callBack.
    /// </summary>
    public override void AfterAppluColumnPropertiesCallback(ArrayList properties)
    {
        try
        {
            PropertyItem? p2 = PropertyItem.Find(properties, "property.MirrorShow");
            if (p2 != null && level2Panel != null)
            {
                level2Panel.IsRightAlignedAsks = (bool)p2.Value;
            }
        }
        catch
        {
            // ignored
        }
    }

    public override XmlElement XmlSettings
    {
        get
        {
            // Builds a new "panel" element each time: a name attribute from ToString, the view's
            // settings, the stored properties element and two visibility attributes. Quote
            // visibility is not written here.
            XmlElement element = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("panel");
            element.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("name"));
            element.AppendChild(level2Panel.SaveSettings(true));
            element.AppendChild(xmlProperties);
            element.Attributes["name"].Value = ToString();
            try
            {
                element.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("IsVisibleInstrInfo"));
                element.Attributes["IsVisibleInstrInfo"].Value = InstrInfoVisible.ToString();
                element.Attributes.Append(Charting.SettingsXmlStore.XmlDocumentProvider.CreateAttribute("IsVisibleOE"));
                element.Attributes["IsVisibleOE"].Value = OrderEntryVisible.ToString();
            }
            catch
            {

            }
            return element;
        }
		set
        {
            // The first element child named "properties" (after trimming) is kept for the getter
            // to write back.
            for (int i = 0; i < value.ChildNodes.Count; i++)
            {
                if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name.Trim() == "properties")
                {
                    xmlProperties = (XmlElement)value.ChildNodes[i];
                    break;
                }
            }
            for (int i = 0; i < value.ChildNodes.Count; i++)
            {
                // Every element child named "Level2" is loaded into the view, provided the view
                // exists.
                if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name.Trim() == "Level2" && level2Panel != null)
                {
                    level2Panel.LoadSettings((XmlElement)value.ChildNodes[i], false);
                }
            }
            try
            {
                if (value.HasAttribute("IsVisibleOE"))
                {
                    // As in SetXmlSettings, order entry shows only when saved visible and the
                    // trading function is allowed; parse failures are silently ignored.
                    OrderEntryVisible = bool.Parse(value.Attributes["IsVisibleOE"].Value) && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_TRADING");
                }
                if (value.HasAttribute("IsVisibleInstrInfo"))
                {
                    InstrInfoVisible = bool.Parse(value.Attributes["IsVisibleInstrInfo"].Value);
                }
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// Only this class sets the flag. The setter updates the menu check mark and asks the view to
    /// redo its depth bar.
    /// </summary>
    public bool VertScrollVisible
    {
        get => vertScrollVisible;
        private set
        {
            vertScrollVisible = value;
            if (showScrollMenuItem != null)
            {
                showScrollMenuItem.Checked = value;
            }
            if (level2Panel != null)
            {
                level2Panel.UpdateDepthBar(false);
            }
        }

    }

    /// <summary>
    /// Copies a clicked price from the depth table into the order entry's stop and limit prices.
    /// When the instrument asks for unspread prices and the click carries them, UnspreadBid and
    /// UnspreadAsk replace the selected and primary values.
    /// </summary>
    private void OnSymbolPriceClicked(object sender, EventArgs e)
    {
        var ea = e as PriceClickArgs;
        if (ea is null) return;
        if (DepthView == null || DepthView.OrderEntryPanel == null) return;

        bool unsProp = instrument.UseUnsprededPriceInMarketDepthOE;
        double selectedPrice = !unsProp || !ea.UnspreadBid.HasValue ? ea.SelectedPrice : (double)ea.UnspreadBid.Value;
        double currentPrice = !unsProp || !ea.UnspreadAsk.HasValue ? ea.PrimaryValue : (double)ea.UnspreadAsk.Value;

        if (DepthView.OrderEntryPanel.OrderEntryState.OrderType == 10034)
        {
            // For order type 10034 the stop value becomes the distance from the primary value.
            // Example: a click at 101.5 with a primary of 100 sets 1.5.
            selectedPrice = Math.Abs(selectedPrice - currentPrice);
        }
        else if (DepthView.OrderEntryPanel.OrderEntryState.OrderType == 10033)
        {
            // For order type 10033 the instrument computes the price with a multiplier of +1 on
            // the buy side and -1 otherwise.
            var multiplier = ea.Side == PriceClickArgs.ClickSide.Buy ? decimal.One : decimal.MinusOne;
            selectedPrice = (double)instrument.CalculatePrice(selectedPrice, multiplier, false);
        }
        DepthView.OrderEntryPanel.SetStopPrice((decimal)selectedPrice);
        if (DepthView.OrderEntryPanel.OrderEntryState.OrderType == 10034)
        {
            // For 10034 the limit price is derived from that distance with CalculateOffsetPrice
            // for the account and side; other types use the same value as the stop.
            DepthView.OrderEntryPanel.SetPrice(Utils.CalculateOffsetPrice(instrument, DepthView.OrderEntryPanel.SelectedAccount, DepthView.OrderEntryPanel.OrderEntryState.Side, (decimal)selectedPrice, false));
        }
        else
        {
            DepthView.OrderEntryPanel.SetPrice((decimal)selectedPrice);
        }
    }

    private void OnTableSelectionChanged(object sender, EventArgs e)
    {
        ResetToDefaults();
    }

    private void OnTableScrolled(object sender, EventArgs e)
    {
        clickProperties(null, EventArgs.Empty);
    }

    public override void UpdateSettings(bool showLots)
    {
        base.UpdateSettings(showLots);
        level2Panel?.UpdateLotsDisplay(showLots);
    }

	/// <summary>
	/// The title is the custom panel name when one is set, otherwise the localized header, followed
	/// by a space and the instrument's display name when ShowInstrumentInHeader is on and both
	/// instrument and view exist.
	/// </summary>
	public override void UpdatePanelName()
	{
		string str = "";

		if (!string.IsNullOrEmpty(PanelName2))
		{
			str = PanelName2;
		}
		else
		{
			str = PanelHeader;
		}

        if (ShowInstrumentInHeader && instrument != null && level2Panel != null)
        {
            str += " " + instrument.DisplayName;
        }
		VisName = str;
	}

    #region Работа с горячими клавишами

	/// <summary>
	/// Modifier keys reach the view only while it exists.
	/// </summary>
	public override void OnModifierKeyPressed(Keys KeysPressed, bool keyDown)
	{
		base.OnModifierKeyPressed(KeysPressed, keyDown);
		if (level2Panel != null)
		{
		    level2Panel.ProcessKeys(KeysPressed, keyDown);
		}
	}

    public override QuickTableControls.IQuickTableHost GetColumns()
    {
        return level2Panel.GetTable();
    }

    public override void ApplyColumns(List<QuickTableControls.QuickTableColumn> columns)
    {
        level2Panel.ApplyColumns(columns);
    }

    /// <summary>
    /// Read-only mode offers no hotkey actions. With trading enabled in the view every action is
    /// offered; otherwise only the listed action ids are kept, and an empty result is returned as
    /// null rather than an empty list.
    /// </summary>
    public override List<AccountSelection.ActionInfo>? GetActions
    {
        get
        {
            if (Utils.IsReadOnlyMode)
                return null;
            
            if (level2Panel != null && level2Panel.IsTradingEnabled)
            {
                return hotkeyActions;
            }
            
            List<AccountSelection.ActionInfo> actions = [];
            for (int i = 0; i < hotkeyActions.Count; i++)
            {
                var curAction = hotkeyActions[i].GetID();
                switch (curAction)
                {
                    case 155:
                    case 156:
                    case 188:
                    case 190:
                    case 193:
                    case 196:
                    case 197:
                    case 200:
                    case 201:
                    case 208:
                    case 209:
                    case 210:
                    case 211:
                    case 212:
                    case 213:
                    case 214:
                    case 215:
                    case 217:
                    case 218:
                    case 219:
                        {
                            actions.Add(hotkeyActions[i]);
                        }
                        break;
                }
            }
            return actions.Count > 0 ? actions : null;
        }
    }

    /// <summary>
    /// Matches the pressed key's gesture string against each action's HotKey ignoring case; the
    /// first match wins, and an empty gesture or missing action list gives null.
    /// </summary>
    private AccountSelection.ActionInfo? FindAction(KeyEventArgs e)
    {
        string key = AccountSelection.KeyGestureParser.Instance().GetKeyString(e);

        if (string.IsNullOrEmpty(key) || hotkeyActions == null)
        {
            return null;
        }

        AccountSelection.ActionInfo? result = null;
        for (int i = 0; i < hotkeyActions.Count; i++)
        {
            if (hotkeyActions[i].HotKey != null && hotkeyActions[i].HotKey.ToLower() == key.ToLower())
            {
                result = hotkeyActions[i];
                break;
            }
        }
        return result;
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);

        AccountSelection.ActionInfo? curr_action = FindAction(e);

        if (curr_action == null)
        {
            return;
        }
        
        // Releasing the hotkey for action 153 turns short order mode off in the view.
        if (curr_action.GetID() == 153)
        {
            level2Panel.IsShortOrderMode = false;
            return;
        }
    }


    protected override void OnKeyPress(KeyPressEventArgs e)
    {
        // While trading is enabled the key press is not passed to the base handler.
        if (level2Panel.IsTradingEnabled)
        {
            return;
        }
        base.OnKeyPress(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);

        AccountSelection.ActionInfo? curr_action = FindAction(e);
        if (curr_action == null)
        {
            return;
        }

        // Pressing the hotkey for action 188 copies the position quantity into the order entry.
        if (curr_action.GetID() == 188)
        {
            level2Panel.OrderEntryPanel.ApplyPositionQuantity();
            return;
        }
    }
    #endregion

    #region VWAP

    /// <summary>
    /// Restarts VWAP only when the "VWAP+" cell's visibility differs from the one remembered by
    /// SetVwapCell; hidden to shown starts a calculator, shown to hidden stops it. The cell and its
    /// visibility are then remembered again.
    /// </summary>
    private void OnQuoteSettingsChanged()
    {
        var vwapItem = level2Panel.HeaderBar.QuotePanel.FindItem("VWAP+");
        if (vwapItem == null)
        {
            return;
        }

        if (vwapCellVisible != vwapItem.Quote.Visible) 
        {
            vwapCell = vwapItem;
            RestartVwap();
        }
        
        SetVwapCell(vwapItem);
    }

    /// <summary>
    /// Only interval and instrument vary. callBack compares two of these snapshots to
    /// decide whether to restart.
    /// </summary>
    public MarketData.VwapSettings GetVWAPSettings()
	{
        // Cycle, EndOffset and UseVolumeHistory are fixed values, so two snapshots can differ only
        // in Period and Instrument.
        MarketData.VwapSettings instance = new();
        instance.Cycle = default(com.TalnoNor.Trading.VWAP.VWAPCalculationCycle);
        instance.EndOffset = 1;
        instance.UseVolumeHistory = false;
        instance.Period = vwapInterval;
        instance.Instrument = instrument;
        return instance;
    }

    /// <summary>
    /// Writes the VWAP status or value into the quote cell and redraws the quote panel through
    /// RedrawThreadSafe. A missing result or cell is ignored, and statuses outside the four handled
    /// ones leave the cell untouched without a redraw.
    /// </summary>
    public void UpdateVWAP(MarketData.OperationResult info)
	{
		if (info == null || vwapCell == null)
		{
			return;
		}
		bool flag = false;

        switch (info.Status)
		{
			// Low and Normal show the cached waiting and calculating texts set in Localize.
			case MarketData.Priority.Low:
				vwapCell.Quote.Value = vwapWaitingText;
				flag = true;
				break;
            case MarketData.Priority.Normal:
                vwapCell.Quote.Value = vwapCalculatingText;
				flag = true;
				break;
			case MarketData.Priority.High:
                // High reads the VWAP point at the current server time from the subscription;
                // Critical uses the value carried in the result. Both fall back to "N/A" without a
                // value or instrument.
                var point = vwapSubscription.GetVwapAt(Utils.ServerTime.Ticks);
                if (point != null && instrument != null)
                {
                    string str = instrument.formatPrice(point.Vwap, true);
                    vwapCell.Quote.Value = str;
                }
                else
                {
                    vwapCell.Quote.Value = "N/A";
                }
                flag = true;
				break;
			case MarketData.Priority.Critical:
				if (info.Data != null && instrument != null)
				{
					string str = instrument.formatPrice(info.Data.Vwap, true);
					vwapCell.Quote.Value = str;
				}
                else
                {
                    vwapCell.Quote.Value = "N/A";
                }
                flag = true;
				break;
		}
		if (flag)
		{
            level2Panel.HeaderBar.QuotePanel.RedrawThreadSafe();
		}
	}

    /// <summary>
    /// Always stops the current calculator first, then starts a new one only when the VWAP cell is
    /// visible; without a cell nothing changes.
    /// </summary>
    private void RestartVwap()
	{
		if (vwapCell == null)
		{
			return;
		}
		StopVwap();
		if (!vwapCell.Quote.Visible)
		{
            return;
        }
		StartVwap();
	}

    private void StartVwap()
	{
        // The calculator is created with this panel as its consumer, which is how results reach
        // UpdateVWAP.
        vwapSubscription = Trading.Orders.VwapManager.Instance.CreateCalculator(this);
	}

    private void StopVwap()
	{
		if (vwapSubscription == null)
		{
			return;
		}
        // The calculator is removed by its Phase, and the field is cleared so a second stop does
        // nothing.
        Trading.Orders.VwapManager.Instance.RemoveCalculator(vwapSubscription.Phase);
        vwapSubscription = null;
    }

    private void SetVwapCell(OrderEntry2.DetailQuoteCell newItem)
    {
        vwapCell = newItem;
        // The remembered visibility is false when the cell or its quote is missing.
        vwapCellVisible = vwapCell?.Quote?.Visible ?? false;
    }

    #endregion

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // Tab and Shift+Tab are handled by the tab order manager so focus follows its list; every
        // other key goes to the base.
        if (keyData == Keys.Tab || keyData == (Keys.Shift | Keys.Tab))
        {
            return tabOrderManager.ProcessTabKey(ref msg, keyData);
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void ShowExportScreen(object sender, EventArgs e)
    {
        // Export from the panel's screen always uses CSV.
        ExportData(App.MutualClosing.ExportStructureType.csv);
    }

    #region Coloring method support
    /// <summary>
    /// Source colouring is available when the instrument's source route shows sources, or when the
    /// localizer doesn't hide the "forcibly visible" key; without an instrument or a route only
    /// that key decides.
    /// </summary>
    private static bool IsSourceColoringAvailable(IInstrument? instrument)
	{

        bool forciblyVisible = !Localizer.IsHidden("MarketDepthPanel.ColoringMethod.BySorceAndVolumeConditionsForciblyVisible");

        if (instrument != null)
        {
            var route = Route.FindRouteForSources(instrument);
            if (route != null)
            {
                return (route.ShowMode == Instruments2.RouteShowMode.Sources) | forciblyVisible;
            }
            return forciblyVisible;
        }
        return forciblyVisible;
    }
    #endregion
}
