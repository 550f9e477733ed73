/*
 * Shows open positions in a table: each row is a PositionBalanceRow held in the balanceRows
 * dictionary under a BalanceKey, and the table row is removed by that key's string. Trading-cache
 * events for added, updated and removed positions feed OnPositionUpdated and OnPositionRemoved,
 * which create a row, add to it or drop it. ReloadPositions clears both stores and replays every
 * active and aggregated position through the same update path. An account filter
 * (linkedAccountLogins), set from the account selector or from incoming account linking, decides
 * which positions are let in, and each change to it queues a reload. The aggregate-by-symbol
 * setting changes how keys are built, so changing it also triggers a reload once the panel is
 * loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System.Threading.Tasks;
using Core2;
using Instruments2;
using Resources;
using Controls2;
using AccountSelection;
using Accounts;
using QuickTableControls;
using Screens;
using TotalsCalculator = TradeHistory.IOrderBook;

namespace App.Panels
{
  [ScreenName("BalancePanel")]
  public partial class PositionBalancePanel : ApplicationPanelBase
  {
    /// <summary>
    /// The dictionary and the table are both created before the cache handlers are subscribed,
    /// because the handlers write into both; jbInit then adds the account selector above the
    /// already docked table.
    /// </summary>
    public PositionBalancePanel(global::Charting.AppContext app) : base(app)
    {
      aggregateBySymbol = true;
      IsSymbolInfoEnabled = true;
      ViewMode = PanelViewMode.HideOptions;
      InitializeComponent();
      // Mirrors the table rows by BalanceKey; the update and remove handlers look rows up here
      // rather than in the table.
      balanceRows = new Dictionary<BalanceKey, PositionBalanceRow>();
      isAccountLinkable = true;
      SymbolLinkEnabled = true;

      CreateMenuItems();
      PositionStore = new QuickTable();
      // A blank PositionBalanceRow is passed as the template the table binds to, before any real
      // row exists.
      PositionStore.BindTable(new PositionBalanceRow(), this);
      PositionStore.AutoSizeColumns = true;
      PositionStore.Dock = DockStyle.Fill;
      // A double-click opens the close-positions dialog through OnRowDoubleClicked.
      PositionStore.RowDoubleClicked += new GridRowEventHandler(OnRowDoubleClicked);

      PositionStore.SelectionChanged += new EventHandler(OnSelectionChanged);
      PositionStore.ShowContextMenu = true;
      PositionStore.PopupMenu = PopupMenu;
      PositionStore.AmountText = SetAmountText;
      Controls.Add(PositionStore);
      PositionStore.BringToFront();

      SetSizeLimited(794, 350);
      PositionOnOwner();
      // Column 0 is the cell that UpdateSymbolCell fills with the instrument text.
      PositionStore.tableColumns[0].CellHandler = new ColumnFilter(false);
      ProcessHotkeysMenu();
      jbInit();
      // Both the added and the updated events go to OnPositionUpdated, which creates a row when
      // the key is new and adds to the existing row otherwise. Each of the three handlers is added
      // twice, and destroy removes each one the same number of times.
      global::Charting.UserSession.Current.GetTradingCache().AddPositionAddedHandler(OnPositionUpdated);
      global::Charting.UserSession.Current.GetTradingCache().AddPositionUpdatedHandler(OnPositionUpdated);
      global::Charting.UserSession.Current.GetTradingCache().AddPositionAddedHandler(OnPositionUpdated);
      global::Charting.UserSession.Current.GetTradingCache().AddPositionUpdatedHandler(OnPositionUpdated);
      global::Charting.UserSession.Current.GetTradingCache().AddPositionRemovedHandler(OnPositionRemoved);
      global::Charting.UserSession.Current.GetTradingCache().AddPositionRemovedHandler(OnPositionRemoved);
      HelpTopic = "balancePanel.helpIndex";
      UpdatePanelName();
    }

    /// <summary>
    /// Builds the context menu. The close item is always added and only shown or hidden. Each panel
    /// item is created only when the localizer does not hide its key, so its field stays null
    /// otherwise, and preparePopup checks for that. Each panel item's Tag carries the panel
    /// identifier that OnCreatePanelClick passes to OpenPanel.
    /// </summary>
    private void CreateMenuItems()
    {
      ToolStripMenuItem CloseAllPositionsMI = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.PositionBalance.menu.CloseAllPositions"));//menu item "Close all positions"
      CloseAllPositionsMI.Click += CloseAllPositions;
      // The Tag is the same string that preparePopup passes to GetMenuCommandById to find this
      // item again.
      CloseAllPositionsMI.Tag = "panel.PositionBalance.menu.CloseAllPositions";
      PopupMenu.Items.Add(CloseAllPositionsMI);
      // Shown only when the FUNCTION_CLOSE_POSITIONS_DISABLE function is not allowed; preparePopup
      // later recomputes this from other checks.
      CloseAllPositionsMI.Visible = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CLOSE_POSITIONS_DISABLE", null);

      // The separator is added only when at least one of the four panel items below will be
      // created, so the menu never ends with a bare separator.
      if (!Localizer.IsHidden("panel.PositionBalance.showChartMI") || !Localizer.IsHidden("panel.PositionBalance.showMDMI") || !Localizer.IsHidden("panel.PositionBalance.showTSMI") || !Localizer.IsHidden("panel.PositionBalance.showOEMI"))
      {
        PopupMenu.Items.Add(new ToolStripSeparator());
      }

      if (!Localizer.IsHidden("panel.PositionBalance.showChartMI"))
      {
        chartMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.PositionBalance.showChartMI"));//menu item "Create panel "Chart"
        chartMenuItem.Tag = "CHARTPANEL";
        chartMenuItem.Click += OnCreatePanelClick;
        PopupMenu.Items.Add(chartMenuItem);
      }

      if (!Localizer.IsHidden("panel.PositionBalance.showMDMI"))
      {
        level2MenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.PositionBalance.showMDMI"));//menu item "Create panel "Market Depth L2"
        level2MenuItem.Tag = "LEVEL2PANEL";
        level2MenuItem.Click += OnCreatePanelClick;
        PopupMenu.Items.Add(level2MenuItem);
      }

      if (!Localizer.IsHidden("panel.PositionBalance.showTSMI"))
      {
        tradesMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.PositionBalance.showTSMI"));//menu item "Create panel "Times & Sales"
        tradesMenuItem.Tag = "TRADESPANEL";
        tradesMenuItem.Click += OnCreatePanelClick;
        PopupMenu.Items.Add(tradesMenuItem);
      }

      if (!Localizer.IsHidden("panel.PositionBalance.showOEMI"))
      {
        orderEntryMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.PositionBalance.showOEMI"));
        orderEntryMenuItem.Tag = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
        orderEntryMenuItem.Click += OnCreatePanelClick;
        PopupMenu.Items.Add(orderEntryMenuItem);
      }
      BuildPopupMenu(true);
    }

    // this function is called from the table when the user double-clicks a row
    private void OnRowDoubleClicked(QuickTable table, TableRow row)
    {
      // Uses the same two conditions as the close item's visibility in preparePopup: general
      // trading must be allowed and the FIFO positions function must not be allowed.
      if (TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed &&
            !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_FIFO_POSITIONS"))
      {
        CloseAllPositions(null, null);
      }
    }

    /// <summary>
    /// Sends the first selected row's instrument to symbol-linked panels, but only while a link
    /// colour is set and that row has an instrument.
    /// </summary>
    private void OnSelectionChanged(object sender, EventArgs e)
    {
      var selectedRows = PositionStore.SelectedTableRows;
      if (selectedRows.Count > 0 && linkColor != ButtonState.None && selectedRows[0].Item != null)
      {
        PositionBalanceRow balanceItem = (PositionBalanceRow)selectedRows[0].Item;
        if (balanceItem.GetCurrentInstrument() != null)
        {
          SymbolLinking_Out(balanceItem.GetCurrentInstrument().InstrumentDescription);
        }
      }
    }

    /// <summary>
    /// The Tag set in CreateMenuItems decides which panel is opened; when there is no AccessControl
    /// instance, nothing happens.
    /// </summary>
    private void OnCreatePanelClick(object sender, EventArgs e)
    {
      ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
      if (menuItem != null)
      {
        AccessControl.Instance?.OpenPanel(menuItem.Tag.ToString());
      }
    }

    // updates data for Close All Positions menu item
    public override void preparePopup()
    {
      // Runs each time the popup opens. When FeatureToggles exists, it replaces the close item's
      // visibility with the FIFO, trading-allowance and localizer checks. Any exception is logged
      // and swallowed.
      try
      {
        base.preparePopup();

        var MI = GetMenuCommandById("panel.PositionBalance.menu.CloseAllPositions");

        if (MI != null && FeatureToggles != null)
        {
          MI.Visible = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_FIFO_POSITIONS") &&
                       TradeHistory.TradeAllowance.CheckGeneralTrading(true, true).IsAllowed &&
                       !Localizer.IsHidden("panel.PositionBalance.menu.CloseAllPositions");
        }

        // One reason serves all four panel items: it is allowed when any row is selected, and
        // otherwise it carries the translated no-rows-selected text that ApplyValidation uses.
        var reason = PositionStore.SelectedRows.Count > 0 ? TradeHistory.TradeAccessResult.CreateAllowed() : TradeHistory.TradeAccessResult.Create(global::Charting.Localization2.Translate("IsAllowedResponceReason.NoRowsSelected"));

        //disable options based on permissions and the state of the selected position
        ToolStripMenuItem MI1 = chartMenuItem;
        if (MI1 != null)
        {
          MenuHelper.ApplyValidation(MI1, reason, null);
        }

        ToolStripMenuItem MI2 = level2MenuItem;
        if (MI2 != null)
        {
          MenuHelper.ApplyValidation(MI2, reason, null);
        }

        ToolStripMenuItem MI3 = tradesMenuItem;
        if (MI3 != null)
          MenuHelper.ApplyValidation(MI3, reason, null);

        ToolStripMenuItem MI4 = orderEntryMenuItem;
        if (MI4 != null)
          MenuHelper.ApplyValidation(MI4, reason, null);
      }
      catch (Exception exc5)
      {
        Utils.LogException(exc5);
      }
    }

    /// <summary>
    /// Resets the filter to null, which accepts every position, and then rebuilds it from the
    /// selector's default selection through OnUserChanged, which also queues a reload when
    /// populated.
    /// </summary>
    public override void ReInitialize()
    {
      base.ReInitialize();
      linkedAccountLogins = null;
      UpdateAccountSelectorVisibility();
      ContentPanel.Padding = new Padding(1, 0, 1, 1);

      if (userSelector != null && IsAccountSelectorEnabled)
      {
        userSelector.ApplyDefaultSelection(true);
        OnUserChanged(null, null);
      }

      if (PositionStore != null)
      {
        // Column 18 is shown only while Utils.PB_HASH_CODE_CHANGED is set; the column menu is
        // rebuilt so it matches.
        PositionStore.tableColumns[18].Hidden = !Utils.PB_HASH_CODE_CHANGED;
        PositionStore.RebuildColumnMenu();
        PositionStore.RequestRepaint();
      }
    }

    //update the titles of the balance panel by user language
    public override void Localize()
    {
      // Rewrites the symbol cell of every row so the instrument text follows the new language; any
      // failure while walking the rows is swallowed.
      base.Localize();

      if (userSelector != null)
      {
        userSelector.RefreshTooltip();
      }

      if (PositionStore != null)
      {
        try
        {

          foreach (TableRow row in PositionStore.Rows)
          {
            if (row.Item is PositionBalanceRow)
            {
              UpdateSymbolCell((PositionBalanceRow)row.Item);
            }
          }
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// A null row is ignored; otherwise column 0 gets the instrument's local identifier as adapted
    /// by Utils.
    /// </summary>
    private static void UpdateSymbolCell(PositionBalanceRow balanceItem)
    {
      if (balanceItem != null)
      {
        balanceItem.Row.Cells[0, true].Text = Utils.AdaptInstrumentLocalIdentifier(balanceItem.GetCurrentInstrument());
      }
    }

    /// <summary>
    /// When the first selected row has an instrument, the dialog is limited to the selected
    /// instruments and the selector's accounts. When nothing usable is selected and a DCache
    /// exists, the dialog opens with no instrument or account limit. Otherwise nothing opens.
    /// </summary>
    public void CloseAllPositions(object event_sender, EventArgs e)
    {
      try
      {
        PositionBalanceRow balanceItem = PositionStore != null && PositionStore.SelectedRows.Count > 0 ? PositionStore.SelectedRows[0] as PositionBalanceRow : null;

        if (balanceItem != null && balanceItem.GetCurrentInstrument() != null)
        {
          // An empty list is replaced by the first selected row's own instrument, so the dialog
          // always gets at least one symbol on this path.
          List<InstrumentDescription> symbols = GetSelectedInstruments();
          if (symbols.Count == 0)
          {
            symbols = new List<InstrumentDescription>() { balanceItem.GetCurrentInstrument()?.InstrumentDescription };
          }

          ClosePositionsForm.ShowCloseAllPositions(false, null, symbols, userSelector?.SelectedAccounts);
        }
        else if (global::Charting.UserSession.Current.DCache != null)
        {
          ClosePositionsForm.ShowCloseAllPositions(false, null, null, null);
        }
      }
      catch (Exception exc)
      {
        Utils.LogException(exc);
      }
    }

    /// <summary>
    /// Collects distinct instruments from the selected rows; an instrument already in the list is
    /// skipped. An empty selection or any exception gives an empty list.
    /// </summary>
    private List<InstrumentDescription> GetSelectedInstruments()
    {
      try
      {
        ArrayList rowList = PositionStore.SelectedRows;
        if (rowList.Count >= 1)
        {
          var list = new List<global::Trading.Orders.IInstrument>();
          for (int i = 0; i < rowList.Count; i++)
          {
            if (rowList[i] is PositionBalanceRow balanceRow)
            {
              var instrumentDescriptor = balanceRow.GetCurrentInstrument();
              if (!list.Contains(instrumentDescriptor))
              {
                list.Add(instrumentDescriptor);
              }

              // The check runs after the add, so the list can reach 11: with 15 distinct selected
              // rows, the loop stops right after adding the 11th.
              if (list.Count > 10)
              {
                break;
              }
            }
          }

          // A null instrument can be in the list and maps to a null description.
          return list.Select(x => x?.InstrumentDescription).ToList();
        }
        else
        {
          return new List<InstrumentDescription>();
        }
      }
      catch (Exception e)
      {
        Utils.LogException(e);
        return new List<InstrumentDescription>();
      }
    }

    /// <summary>
    /// Drops a row only when its key is found, the row holds this position's id, and removePosition
    /// returns true. The row then leaves the table, by its key string, and the dictionary together.
    /// </summary>
    private void OnPositionRemoved(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
    {
      try
      {
        bool removed = false;
        // The key is built with the current aggregateBySymbol, the same way OnPositionUpdated
        // built it; that is why changing the setting forces a full reload.
        BalanceKey key = new BalanceKey(position, aggregateBySymbol);
        PositionBalanceRow balanceItem = null;
        if (balanceRows.TryGetValue(key, out balanceItem) && balanceItem.ContainsPosition(position.GetPositionId()) && balanceItem.removePosition(position))
        {
          removed = true;
        }

        if (removed)
        {
          PositionStore.RemoveRow(key.ToString());
          balanceRows.Remove(key);
        }
      }
      catch (Exception exc)
      {
        Utils.LogException(exc);
      }
    }

    /// <summary>
    /// Adds a position to its row or creates the row. The account passed to a new row is found only
    /// in a single-account session, or when exactly one account is selected and exactly one login
    /// is linked; in every other case, or if reading it throws, it stays null.
    /// </summary>
    private void OnPositionUpdated(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
    {
      try
      {
        // The account is set only on a newly created row; existing rows keep the account they were
        // created with.
        Account account = null;
        try
        {
          if (global::Charting.UserSession.Current.IsSingleAccount)
          {
            account = position.GetAccount();
          }
          else if (userSelector != null && userSelector.SelectedAccounts.Count == 1 && linkedAccountLogins != null && linkedAccountLogins.Count == 1)
          {
            account = position.GetAccount();
          }
        }
        catch
        {
        }

        // Positions from accounts outside the linked logins are ignored completely, so no row is
        // created or updated for them.
        if (MatchesAccountFilter(position))
        {
          BalanceKey key = new BalanceKey(position, aggregateBySymbol);
          PositionBalanceRow balanceItem = null;
          if (!balanceRows.TryGetValue(key, out balanceItem))
          {
            // When no instrument matches the position's tradable and route ids, the position is
            // dropped: no row is created and no update is fired.
            global::Trading.Orders.IInstrument instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(position.TradableId, position.RouteId);
            if (instrument != null)
            {
              balanceItem = new PositionBalanceRow(instrument, global::Charting.AppContext.Instance.GetSettings(), key, aggregateBySymbol);
              balanceItem.LinkedAccount = account;
              balanceRows[key] = balanceItem;
              balanceItem.addPosition(position);
              PositionStore.GetOrCreateRow(balanceItem);
              UpdateSymbolCell(balanceItem);
            }
          }
          else
          {
            balanceItem.addPosition(position);
          }

          if (balanceItem != null)
          {
            // Runs for both new and existing rows, so the table learns of the change and
            // UpdateItems can take the new values.
            balanceItem.fireUpdate();
          }
        }
      }
      catch (Exception exc)
      {
        Utils.LogException(exc);
      }
    }

    public override void ThemeChanged()
    {
      base.ThemeChanged();
      if (userSelector != null)
      {
        userSelector.ThemeChanged();
      }
    }

    private void InitializeComponent()
    {
      AutoScaleBaseSize = new Size(5, 13);
      ClientSize = new Size(450, 300);
      Name = "Balance";
      StartPosition = FormStartPosition.Manual;
    }

    public override string PanelHeader => global::Charting.Localization2.Translate("panel.balance");

    /// <summary>
    /// CreateAccountSelector must run first, because UpdateAccountSelectorVisibility reads
    /// accountPanel and userSelector without null checks.
    /// </summary>
    public override void jbInit()
    {
      base.jbInit();
      CreateAccountSelector();
      UpdateAccountSelectorVisibility();
    }

    /// <summary>
    /// The selector fills the top strip. Users are loaded only when the selector is enabled, and
    /// all accounts start selected. UserChanged is subscribed after SelectAllAccounts, so that
    /// first selection does not reach OnUserChanged through this handler.
    /// </summary>
    private void CreateAccountSelector()
    {
      accountPanel = new Panel();
      accountPanel.Dock = DockStyle.Top;
      accountPanel.Size = new Size(224, 26);
      Controls.Add(accountPanel);
      userSelector = new UserSelector(global::Charting.UserSession.Current);
      userSelector.Dock = DockStyle.Fill;
      if (IsAccountSelectorEnabled)
      {
        userSelector.PopulateUsers(Utils.CurrentAccountLogin, true);
      }
      userSelector.SelectAllAccounts();
      userSelector.UserChanged += OnUserChanged;
      userSelector.RefreshTooltip();
      accountPanel.Controls.Add(userSelector);
      InitializeSearchControl(null, null);
      // The search control is placed in the account strip except in restricted mode.
      SetUpSearchControl(null, !FeatureToggles.IsRestrictedMode() ? accountPanel : null, false);
      AccountListBoxes.Clear();
      AccountListBoxes.Add(userSelector.AccountLookup);
    }

    /// <summary>
    /// Panel and selector visibility and HasAccountFilter all follow IsAccountSelectorEnabled; the
    /// search control is re-homed afterwards.
    /// </summary>
    private void UpdateAccountSelectorVisibility()
    {
      accountPanel.Visible = userSelector.Visible = IsAccountSelectorEnabled;
      HasAccountFilter = IsAccountSelectorEnabled;
      SetUpSearchControl(null, !FeatureToggles.IsRestrictedMode() ? accountPanel : null, false);
    }

    /// <summary>
    /// The setter shows or hides the account strip with the toolbar, and puts the search control in
    /// the strip only while the toolbar is shown.
    /// </summary>
    public override bool ShowToolBar
    {
      get
      {
        return base.ShowToolBar;
      }
      set
      {
        base.ShowToolBar = value;
        if (accountPanel != null)
        {
          accountPanel.Visible = value;
        }

        SetUpSearchControl(null, ShowToolBar ? accountPanel : null, false);
      }
    }

    /// <summary>
    /// False when FeatureToggles is missing, the session has a single account, or restricted mode
    /// is on.
    /// </summary>
    private bool IsAccountSelectorEnabled => FeatureToggles != null && !global::Charting.UserSession.Current.IsSingleAccount && !FeatureToggles.IsRestrictedMode();

    /// <summary>
    /// The main window's item timer: the rows that told the table of a change (a fill, or the totals tick's
    /// refresh at the current quotes) take their values again.
    /// </summary>
    public override void UpdateItems()
    {
      PositionStore?.ProcessUpdates();
    }

    /// <summary>
    /// Gives every row the same full order list from the trading cache and refreshes it. If the
    /// cache is not a TotalsCalculator, the cast yields null, the rows are left as they are and the
    /// exception is swallowed. The base recalculation always runs.
    /// </summary>
    public override void RecalculateTotal()
    {
      try
      {
        var orders = (global::Charting.UserSession.Current.GetTradingCache() as TotalsCalculator).GetAllOrders(true);
        foreach (PositionBalanceRow balanceItem in balanceRows.Values)
        {
          balanceItem.SetOrders(orders);
          balanceItem.Refresh();
        }
      }
      catch { }
      base.RecalculateTotal();
    }

    /// <summary>
    /// Null when GetAccount finds no single selected account.
    /// </summary>
    public override List<Account> GetLinkingAccount()
    {
      return GetAccount()?.ToList();
    }

    public override global::Trading.Orders.IInstrument GetLinkingSymbol()
    {
      return getInstrument();
    }

    /// <summary>
    /// Adds the aggregate-by-symbol option only when TERMINAL_HTML is allowed. A failure is logged
    /// and returns null, and the setter ignores what it is given.
    /// </summary>
    public override ArrayList Properties
    {
      get
      {
        try
        {
          bool TERMINAL_HTML = global::Charting.UserSession.Current.IsFunctionAllowed("TERMINAL_HTML", null);

          ArrayList res = base.Properties;
          if (TERMINAL_HTML)
          {
            // The item starts from the field's current value, so the editor shows the setting in
            // effect.
            PropertyItem AggregateBySymbol_Property = new PropertyItem("property.aggregateBySymbol", aggregateBySymbol, 4, "property.appearance");
            AggregateBySymbol_Property.SortIndex = 20;
            res.Add(AggregateBySymbol_Property);
          }
          return res;
        }
        catch (Exception exc)
        {
          Utils.LogException(exc);
          return null;
        }
      }
      set
      {
      }
    }

    /// <summary>
    /// The saved value is taken only when it is a bool and TERMINAL_HTML is allowed; otherwise
    /// aggregation is forced back to true.
    /// </summary>
    public override void callBack(ArrayList properties)
    {
      base.callBack(properties);
      try
      {
        bool TERMINAL_HTML = global::Charting.UserSession.Current.IsFunctionAllowed("TERMINAL_HTML", null);
        var AggregateBySymbol_Property = PropertyItem.Find(properties, "property.aggregateBySymbol");

        if (AggregateBySymbol_Property != null && AggregateBySymbol_Property.Value is bool && TERMINAL_HTML)
        {
          aggregateBySymbol = (bool)AggregateBySymbol_Property.Value;
          if (isLoaded)
          {
            // A reload is queued only after a load has finished. Before that, the first
            // ReloadPositions builds its keys with the new value anyway.
            Utils.QueueJob(new global::Charting.WorkItem(ReloadPositions, null));
          }
        }
        else
        {
          aggregateBySymbol = true;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// With the selector enabled, the incoming accounts become its selection; otherwise the filter
    /// is applied directly from them.
    /// </summary>
    public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
    {
      base.AccountLinking_In(accounts, app);
      if (userSelector != null && IsAccountSelectorEnabled)
      {
        userSelector.SelectedAccounts = accounts;
      }
      else
      {
        ApplyAccountFilter(accounts);
      }
    }

    /// <summary>
    /// Ignored while PopulateUserSelector is filling the selector, so repopulating neither rebuilds
    /// the filter nor broadcasts to linked panels.
    /// </summary>
    private void OnUserChanged(object sender, EventArgs e)
    {
      if (isPopulatingUsers)
      {
        return;
      }
      ApplyAccountFilter(userSelector.SelectedAccounts);
      // The selection is sent to linked panels only while the ActionGate is not enabled.
      if (!ActionGate.IsEnabled())
      {
        AccountLinking_Out(userSelector.SelectedAccounts);
      }
    }
    /// <summary>
    /// when linking is turned on from a balance panel that balance panel stop accepting any balance update to be broadcast and display in the grid
    /// instead another panels such as this balance panel will synch and display data by the accounts that where broadcast by the first balance panel
    /// if a balance value is a response to an un selected account in AccountLinking(_In or Out) the balance will not update the grid
    /// </summary>
    private void ApplyAccountFilter(List<Account> accounts)
    {
      // An all-lookup selection sets the filter to null, which accepts everything; any other list
      // becomes its logins, so accounts A and B give ["A", "B"]. With an empty list, a filter that
      // existed becomes an empty list that rejects every position, while a null filter stays null.
      // A reload is queued only once the panel is populated.
      if (linkedAccountLogins != null)
      {
        linkedAccountLogins.Clear();
      }

      if (Account.IsAllLookupAccount(accounts))
      {
        linkedAccountLogins = null;
      }
      else
      {
        for (int i = 0; i < accounts.Count; i++)
        {
          if (linkedAccountLogins == null)
          {
            linkedAccountLogins = new List<string>();
          }
          linkedAccountLogins.Add(accounts[i].AccountLogin);
        }
      }
      if (IsPopulated)
      {
        Utils.QueueJob(new global::Charting.WorkItem(ReloadPositions, null));
      }
    }

    /// <summary>
    /// Removes the handlers added in the constructor, each as many times as it was added, before
    /// the base teardown.
    /// </summary>
    public override void destroy()
    {
      if (userSelector != null)
        userSelector.UserChanged -= OnUserChanged;
      if (PositionStore != null)
        PositionStore.RowDoubleClicked -= new GridRowEventHandler(OnRowDoubleClicked);
      global::Charting.UserSession.Current.GetTradingCache().RemovePositionAddedHandler(OnPositionUpdated);
      global::Charting.UserSession.Current.GetTradingCache().RemovePositionUpdatedHandler(OnPositionUpdated);
      global::Charting.UserSession.Current.GetTradingCache().RemovePositionRemovedHandler(OnPositionRemoved);
      global::Charting.UserSession.Current.GetTradingCache().RemovePositionRemovedHandler(OnPositionRemoved);
      global::Charting.UserSession.Current.GetTradingCache().RemovePositionAddedHandler(OnPositionUpdated);
      global::Charting.UserSession.Current.GetTradingCache().RemovePositionUpdatedHandler(OnPositionUpdated);
      base.destroy();
    }

    // Does the passed position matches a linked account.
    public bool MatchesAccountFilter(OrderTypes.Position2 p)
    {
      // The position's login must match a linked login exactly, as List.Contains compares the
      // strings.
      if (linkedAccountLogins == null)
      { //when link is down the filter is null and all positions accepted as usual 
        return true;
      }
      return linkedAccountLogins.Contains(p.GetAccount().AccountLogin);
    }

    /// <summary>
    /// IsPopulating stays true until the background work in PopulateAsync has finished; that work
    /// logs its own exceptions, so the await does not throw them here.
    /// </summary>
    public override async void populate()
    {
      IsPopulating = true;
      await PopulateAsync();
      IsPopulating = false;
    }

    private Task PopulateAsync()
    {
      return Task.Run(new Action(() =>
      {
        try
        {
          PopulateCore();
        }
        catch (Exception ex)
        {
          Utils.LogException(ex, "PositionBalancePanel::Populate");
        }
      }));
    }

    /// <summary>
    /// Does nothing unless the panel is in client mode and the session is ready. The reload is
    /// queued as a job rather than run inline.
    /// </summary>
    private void PopulateCore()
    {
      if (m_panelMode != LoadState.Client)
      {
        return;
      }

      if (!global::Charting.UserSession.Current.IsReady)
      {
        return;
      }

      PopulateUserSelector();
      Utils.QueueJob(new global::Charting.WorkItem(ReloadPositions, null));
      base.populate();
    }

    /// <summary>
    /// The first linked login, or null, is passed to PopulateUsers as the login to start from. In
    /// multi-select mode, the selection becomes the linked logins that resolve in the account
    /// cache; it is empty when there is no filter or no cache. isPopulatingUsers blocks
    /// OnUserChanged for the whole time, even on failure.
    /// </summary>
    private void PopulateUserSelector()
    {
      if (userSelector != null && IsAccountSelectorEnabled)
      {
        try
        {
          isPopulatingUsers = true;
          userSelector.PopulateUsers(linkedAccountLogins == null || linkedAccountLogins.Count == 0 ? null : linkedAccountLogins[0], true);
          if (userSelector.AccountLookup.AllowMultySelect)
          {
            // The linked logins are looked up in the session's account cache (logins it does not
            // know are left out).
            var accountCache = global::Charting.UserSession.Current.DCache?.AccountCache;
            userSelector.SetSelectedAccounts(linkedAccountLogins == null || accountCache == null
                ? new List<Account>()
                : linkedAccountLogins.Select(login => accountCache.GetByAccountLogin(login)).Where(a => a != null).ToList());
            userSelector.ApplyDefaultSelection(true);
          }
        }
        catch
        {
        }
        finally
        {
          isPopulatingUsers = false;
        }
      }
    }

    // updates panel position data to match the current connection cache
    private void ReloadPositions(object obj)
    {
      // isLoaded stays false while rows are rebuilt, so callBack does not queue another reload
      // part-way through.
      isLoaded = false;
      balanceRows.Clear();

      PositionStore.ResetRows();
      PositionStore.IsLiveUpdating = true;
      // Aggregated positions are appended to the active list, and both pass through
      // OnPositionUpdated with the account filter and key rules applied.
      List<OrderTypes.Position2> positions = global::Charting.UserSession.Current.GetTradingCache().ActivePositions;
      positions.AddRange(global::Charting.UserSession.Current.GetTradingCache().GetAggregatedPositions());

      foreach (OrderTypes.Position2 position in positions)
      {
        OnPositionUpdated(position.GetDataCache(), position);
        // If the panel starts closing during the replay, the method returns at once, leaving
        // IsLiveUpdating on and isLoaded false.
        if (IsClosing)
        {
          return;
        }
      }
      PositionStore.IsLiveUpdating = false;
      PositionStore.RequestRepaint();
      isLoaded = true;
    }

    /// <summary>
    /// The same text is written into the name attribute of the saved XML settings.
    /// </summary>
    public override string ToString()
    {
      return "BALANCEPANEL";
    }

    /// <summary>
    /// Returns the instrument of the first selected row, or null when nothing is selected.
    /// </summary>
    public override global::Trading.Orders.IInstrument getInstrument()
    {
      var instruments = PositionStore.SelectedRows.GetEnumerator();
      if (instruments.MoveNext())
        return ((PositionBalanceRow)(instruments.Current)).GetCurrentInstrument();
      else
        return null;
    }

    /// <summary>
    /// An account is returned only when at most one item is selected in the lookup; a multiple
    /// selection gives null.
    /// </summary>
    public override Account GetAccount()
    {
      return userSelector != null && userSelector.AccountLookup.SelectedItems.Count <= 1 ? userSelector.AccountLookup.SelectedItem as Account : null;
    }

    // panel settings
    public override XmlElement XmlSettings
    {
      // The account element is always appended. It has a Name attribute listing the selected
      // accounts only when that list is non-empty, and the name attribute is overwritten with
      // "BALANCEPANEL". A failure is logged and returns null.
      get
      {
        XmlElement result = null;
        try
        {
          result = base.XmlSettings;
          XmlElement acc = global::Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("account");
          string accounts = userSelector != null ? Account.GetAccountsNames(userSelector.AccountLookup.SelectedItems) : null;
          if (!string.IsNullOrEmpty(accounts))
            acc.SetAttribute("Name", accounts);
          result.AppendChild(acc);
          result.Attributes["name"].Value = ToString();
          return result;
        }
        catch (Exception exc)
        {
          Utils.LogException(exc);
          return null;
        }
      }

      set
      {
        // The selector is populated before the saved accounts are applied. Only the first
        // attribute of the first account element is read, and it is skipped in restricted mode.
        try
        {
          base.XmlSettings = value;

          PopulateUserSelector();

          for (int i = 0; i < value.ChildNodes.Count; i++)
          {
            if (value.ChildNodes[i].Name == "account" && value.ChildNodes[i].Attributes.Count > 0)
            { // select the accounts when the balance panel loaded.
              if (!FeatureToggles.IsRestrictedMode())
              {
                userSelector.SetAccounts(Account.GetAccountsFromNames(value.ChildNodes[i].Attributes[0].Value));
                break;
              }
            }
          }
        }
        catch (Exception exc)
        {
          Utils.LogException(exc);
        }
      }
    }

    /// <summary>
    /// Runs PopulateCore on the calling thread and logs failures under the same tag as
    /// PopulateAsync.
    /// </summary>
    private void PopulateSafe()
    {
      try
      {
        PopulateCore();
      }
      catch (Exception ex)
      {
        Utils.LogException(ex, "PositionBalancePanel::Populate");
      }
    }
  }
}
