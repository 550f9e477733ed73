/*
 * Builds a panel that totals open positions into one row per currency, plus a base-class helper
 * that picks property items to export as XML nodes. Position opened and updated events from the
 * trading cache fold each relevant position into a CurrencyExposure bucket keyed by currency code,
 * or by currency code and account currency when not aggregating. Closed positions are removed from
 * their buckets. Populating the panel, changing the account filter or changing the aggregation
 * option sets needsRefresh, and a timer then rebuilds every bucket from the cache's full position
 * list. lockObject guards the buckets and the refresh flags that the event handlers and the timer
 * share. The toolbar's account selector supplies the login filter, and the filter and option are
 * saved and restored through Properties and callBack.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Collections.Concurrent;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using AccountSelection;
using Accounts;
using QuickTableControls;
using Core2;
using Instruments2;
using Resources;
using Controls2;
using FormActivation;
using Docking2;
using LorbeVik.Cache.Instruments;
using Position = OrderTypes.Position2;

namespace App.Panels {
  [ScreenName("ApplicationPanelNew")]
  public abstract partial class ApplicationPanelBase : FormBase, IPropertyProvider, IDockable, IQuoteListener, IPanelProvider, ILocalizable, IDetailsPanelProvider {

    /// <summary>
    /// Splits property items into two exported sets by TypeCode: with isCommon it keeps items whose
    /// code is not 2, 183, 187 or 226, and otherwise it keeps only items with one of those codes.
    /// Items valued "property.hidden" are dropped unless allowHidden, and template exports also
    /// drop items whose ParentGroup is a default column name. Each kept item is deep-imported into
    /// the settings XML document, so the returned nodes belong to that document. The loop bound is
    /// legacyItems.Count while the items are read from propertiesPanel, so the loop depends on both
    /// lists.
    /// </summary>
    private List<XmlNode> GetFilteredNodes(bool isCommon, bool allowHidden, bool isTemplate, ArrayList propertiesPanel)
    {
      var res = new List<XmlNode>();
      for (int i = 0; i < legacyItems.Count; i++)
      {
        var p = (PropertyItem)propertiesPanel[i];
        if (p.Value == "property.hidden" && !allowHidden)
          continue;

        if (isTemplate && DefaultColumnNames.Contains(p.ParentGroup))
          continue;
        if (isCommon)
        {
          if (p.TypeCode != 2 &&
              p.TypeCode != 183 &&
              p.TypeCode != 187 &&
              p.TypeCode != 226)
          {
            res.Add(global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(p.ToXmlNode(), true));
          }
        }
        else
        {
          if ((p.TypeCode == 2 ||
              p.TypeCode == 183 ||
              p.TypeCode == 187 ||
              p.TypeCode == 226))
          {
            res.Add(global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode(p.ToXmlNode(), true));
          }
        }
      }
      return res;
    }
  }

  [ScreenName("CurrencyExpositionPanel")]
  public class CurrencyExposurePanel : ApplicationPanelBase {
    // The panel's table is the base's PositionStore (what the search box, the column manager and
    // the saved layout work on).
    private QuickTable exposureGrid { get { return PositionStore; } set { PositionStore = value; } }
    /// <summary>
    /// When true, bucket keys leave out the account currency, so positions from accounts in
    /// different currencies share one row per currency.
    /// </summary>
    private bool aggregateByCurrency;
    private Panel toolBarPanel;
    /// <summary>
    /// Guards exposureBuckets and the needsRefresh/isIdle flags, which the trading-cache handlers
    /// and the timer thread both touch.
    /// </summary>
    private object lockObject;
    private System.Threading.Timer refreshTimer;
    /// <summary>
    /// Set to request a full rebuild; the timer clears it when it starts one.
    /// </summary>
    private bool needsRefresh;
    /// <summary>
    /// Keyed by currency code, "$", then the account currency, with the last part empty when
    /// aggregating by currency.
    /// </summary>
    private ConcurrentDictionary<string, CurrencyExposure> exposureBuckets;
    private bool isPopulatingUsers;
    /// <summary>
    /// False only while the timer rebuild runs, so a rebuild cannot start again before the current
    /// one finishes.
    /// </summary>
    private bool isIdle;
    private UserSelector accountSelector;
    /// <summary>
    /// Null means no account filter, so every account's positions are shown.
    /// </summary>
    private List<string> selectedAccountLogins;

    public override bool ShowToolBar {
    get => base.ShowToolBar;
    // Shows or hides the toolbar and moves the search control into the toolbar when it is shown,
    // or detaches it when hidden.
    set {
      toolBarPanel.Visible = base.ShowToolBar = value;

      SetUpSearchControl(null, ShowToolBar ? toolBarPanel : null, false);
    }
  }

  public CurrencyExposurePanel(global::Charting.AppContext app)
      : base(app)
    {
      aggregateByCurrency = true;
      lockObject = new object();
      exposureBuckets = new ConcurrentDictionary<string, CurrencyExposure>();
      isIdle = true;
      this.InitializeComponent();

      this.BuildPopupMenu(true);
      this.isAccountLinkable = true;
      exposureGrid = new QuickTable();
      // Binds the grid to a CurrencyExposure used as its data item;
      // AggregateUpdateCalculatedTotals later writes the base currency and aggregation mode into
      // it.
      exposureGrid.BindTable(new CurrencyExposure(application.GetSettings()), this);
      exposureGrid.ColumnsFilterPostProcess = true;
      exposureGrid.Dock = DockStyle.Fill;
      exposureGrid.DisableQualityIndicator = true;
      exposureGrid.ImplicitFilterAvailable = true;
      exposureGrid.PopupMenu = popupMenu;
      exposureGrid.AmountText = new QuickTable.AmountTextHandler(SetAmountText);
      this.Controls.Add(exposureGrid);
      exposureGrid.BringToFront();

      this.SetSizeLimited(794, 350);
      this.PositionOnOwner();
      // jbInit creates toolBarPanel, which the ShowToolBar setter needs, so it must run before
      // anything toggles the toolbar.
      this.jbInit();
      ProcessHotkeysMenu();
      // Opened and updated positions share one handler that adds them to buckets; closed positions
      // go to a handler that removes them.
      global::Charting.UserSession.Current.GetTradingCache().PositionOpened += UpdateForeignExchangePositions;
      global::Charting.UserSession.Current.GetTradingCache().PositionUpdated += UpdateForeignExchangePositions;
      global::Charting.UserSession.Current.GetTradingCache().PositionClosed += NormolizePositionMessage;
      HelpTopic = "exposurePanel.helpIndex";
      
      UpdatePanelName();
      // The callback first runs after 100 ms and then every 200 ms, and does work only when
      // needsRefresh is set.
      refreshTimer = new System.Threading.Timer(updateListTimerCallback);
      refreshTimer.Change(100, 200);
    }

    public override List<Account> GetLinkingAccount() 
    {
      // Returns null when no account is selected, rather than an empty list.
      return GetAccount()?.ToList();
    }

    /// <summary>
    /// Получить привязанный счет
    /// </summary>
    public override Account GetAccount() 
    {
      if (accountSelector != null && accountSelector.AccountLookup != null)
        return accountSelector.AccountLookup.SelectedItem as Account;
      return null;
    }

    public override ArrayList Properties 
    {
      get 
      {
        try {
          bool isTerminalHTML = global::Charting.UserSession.Current.IsFunctionAllowed("TERMINAL_HTML");
          ArrayList Properies = base.Properties;
          // Stores the names of all selected accounts as one hidden "account" property, which
          // callBack reads back when the layout is restored.
          string accName = accountSelector != null && accountSelector.AccountLookup != null ? Account.GetAccountsNames(accountSelector.AccountLookup.SelectedItems) : string.Empty;
          PropertyItem accountProperty = new PropertyItem("account", accName, 3, "property.hidden");

          Properies.Add(accountProperty);

          // The aggregation option is offered only when the TERMINAL_HTML function is allowed, in
          // the appearance group at index 20.
          if (isTerminalHTML)
          {
            PropertyItem commissionGroupping = new PropertyItem(
                "property.aggregateByCurrency", aggregateByCurrency, 4, "property.appearance");
            commissionGroupping.GroupIndex = 20;
            Properies.Add(commissionGroupping);
          }
          return Properies;
        } 
        catch (Exception ex) 
        {
          Utils.ShowException(ex);
          // Errors are shown to the user and the panel then reports no properties.
          return null;
        } 
      }
      // Assignments are ignored; settings are applied through callBack instead.
      set { }
    }

    
    public override void callBack(ArrayList properties) 
    {
      base.callBack(properties);

      // populate is async void, so the lines below run while the population work is still going on
      // a pool thread.
      populate();

      string name = PropertyItem.Find(properties, "account")?.Value as string;
      // The saved account is restored only in non-developer mode, and it seeds the login filter
      // only when none is set yet.
      if (name != null && !string.IsNullOrEmpty(name) && !FeatureToggles.IsDeveloper()) 
      {
        if (selectedAccountLogins == null)
          selectedAccountLogins = new List<string>() { name };
        Account acc = global::Charting.UserSession.Current.GetAccountCache().FindAccountByFullName(name);
        if (acc != null) 
        {
          accountSelector.SetAccounts(acc.ToList());
        }
      }
      try {
        bool isTerminalHTML = global::Charting.UserSession.Current.IsFunctionAllowed("TERMINAL_HTML");
        PropertyItem serviceProperty = PropertyItem.Find(properties, "property.aggregateByCurrency");
        // Any value that is not a bool, or a missing TERMINAL_HTML permission, resets aggregation
        // to true.
        if (serviceProperty != null && serviceProperty.Value is bool && isTerminalHTML) {
          aggregateByCurrency = (bool)serviceProperty.Value;
          // The rebuild is requested only when none is running.
          if (isIdle) {
            needsRefresh = true;
          }
        }
        else {
          aggregateByCurrency = true;
        }

        // Applies the selector's current accounts as the filter and, unless accounts are being
        // propagated, forwards them to linked panels.
        filterChanged(this, EventArgs.Empty);
      } 
      catch (Exception ex)
      {
        Utils.ShowException(ex);
      } 
    }

    public override void ThemeChanged()
    {
      base.ThemeChanged();
      PanelIcon = Localizer.GetIcon("resources.Panels.exposurePanel.ico");
      InactiveImage = Localizer.GetImage("resources.Panels.exposurePanel.ico");
      if (accountSelector != null)
        accountSelector.ThemeChanged();
    }

    

    /// <summary>
    /// Имя панели в окне - используется в титле
    /// </summary>
    public override String PanelHeader 
    {
      get { return global::Charting.Localization2.Translate("panel.exposition"); }
    }

    /// <summary>
    /// Пересчитывает параметры для всех групп
    /// </summary>
    private void AggregateUpdateCalculatedTotals() 
    {
      try {
        bool UseForeachUpdate = true;
        string SetVal = "";
        lock (lockObject) {
          foreach (CurrencyExposure item in exposureBuckets.Values) {
            UseForeachUpdate &= item.ShowCrossRates;
            if (UseForeachUpdate) {
              SetVal = item.BaseCurrency;
            }
          }

          foreach (CurrencyExposure groupItem in exposureBuckets.Values) {
            groupItem.IsDirty = !UseForeachUpdate;
          }
        }

        CurrencyExposure gridItemToUpdate = exposureGrid.Data as CurrencyExposure;

        if (gridItemToUpdate != null) {
          gridItemToUpdate.AggregateByCurrency = aggregateByCurrency;
          gridItemToUpdate.BaseCurrency = null;
          if (UseForeachUpdate && SetVal != "")
            gridItemToUpdate.BaseCurrency = SetVal;
        }
      }
      catch (Exception e) {
        Utils.ShowException(e);
      }
    }

    /// <summary>
    /// Handles a closed position by removing it from every bucket that holds it. When
    /// removePosition reports true the bucket's row is removed and its key is collected; the keys
    /// are removed from the dictionary afterwards, outside the enumeration. Every bucket that held
    /// the position raises an update whether or not it was removed.
    /// </summary>
    private void NormolizePositionMessage(
             TradeHistory.DataCache2 sender, OrderTypes.Position2 position) {
      List<string> iterFor = new List<string>();

      lock (lockObject) {
        foreach (KeyValuePair<string, CurrencyExposure> GroupIter in exposureBuckets) {
          string GroupIndex = GroupIter.Key;
          CurrencyExposure GroupInstance = GroupIter.Value;
          if (GroupInstance.ContainsPosition(position.GetPositionId())) {
            if (GroupInstance.removePosition(position)) {
              exposureGrid.RemoveRow(GroupInstance.ItemId);
              iterFor.Add(GroupIndex);
            }
            GroupInstance.fireUpdate();
          } 
        }
      }

      lock (lockObject) {
        foreach (string location in iterFor) {
          exposureBuckets.TryRemove(location, out _);
        }
      }

      AggregateUpdateCalculatedTotals();
    }

    
    /// <summary>
    /// Adds or updates one position and then recomputes the grid-wide totals.
    /// </summary>
    private void UpdateForeignExchangePositions(TradeHistory.DataCache2 sender, OrderTypes.Position2 position) 
    {
      UpdateForeignExchangePosition(position);
      AggregateUpdateCalculatedTotals();
    }

    /// <summary>
    /// Files a position under its Exp2 key and, only for forex symbols, also under its Exp1 key, so
    /// one position can count in two rows. For example, with Exp1 "EUR", Exp2 "USD" and account
    /// currency "CHF", the keys are "EUR$CHF" and "USD$CHF", or "EUR$" and "USD$" when aggregating.
    /// An existing bucket gets the position and raises an update, and a missing one is created with
    /// the position and gets a grid row.
    /// </summary>
    private void UpdateForeignExchangePosition(OrderTypes.Position2 position) {
      if (IsPositionRelevant(position)) {
        string exp1 = position.GetInstrument().Exp1;
        string exp2 = position.GetInstrument().Exp2;
        string mappingExp1 = position.GetInstrument().Exp1;
        string spliter = "$";
        string bommitingKey = mappingExp1
                          + spliter
                          + (aggregateByCurrency ? "" : position.GetAccount().Currency); 
        string mappingExp2 = position.GetInstrument().Exp2;
        string commmittingVal = mappingExp2
                                + spliter
                                + (aggregateByCurrency ? "" : position.GetAccount().Currency);
        lock (lockObject) {
        if (position.GetInstrument().isForexSymbol()) {
          // The lookup and the insert below both run while lockObject is held.
          if (exposureBuckets.TryGetValue(bommitingKey, out CurrencyExposure account)) {
            account.addPosition(position);
            account.fireUpdate();
          } 
          else {
            CurrencyExposure item = new CurrencyExposure(exp1, 
                                             application?.GetSettings(),
                                             position.GetAccount().Currency,
                                             aggregateByCurrency);
            item.addPosition(position);
            lock (lockObject) 
            {
              exposureBuckets[bommitingKey] = item;
            }
            exposureGrid.GetOrCreateRow(item);
          }
        }
        if (exposureBuckets.TryGetValue(commmittingVal, out CurrencyExposure fxAccount)) 
        {
          fxAccount.addPosition(position);
          fxAccount.fireUpdate();
        } 
        else {
          CurrencyExposure fxItem = new CurrencyExposure(exp2,
                                             application?.GetSettings(),
                                             position.GetAccount().Currency,
                                             aggregateByCurrency);
          fxItem.addPosition(position);
          lock (lockObject) {
            exposureBuckets[commmittingVal] = fxItem;
          }
          exposureGrid.GetOrCreateRow(fxItem);
        }
        }
      }
    }
  /// <summary>
  /// Excludes positions whose instrument type is FOREX and virtual positions, then keeps only
  /// positions whose account login is in the filter; a null filter keeps every account.
  /// </summary>
  public bool IsPositionRelevant(OrderTypes.Position2 p) {
      if (p.instrument.InstrType == InstrumentTypeEnum.FOREX) return false;
      if (p.isVirtual()) return false;
      if (selectedAccountLogins == null) return true;
      return selectedAccountLogins.Contains(p.GetAccount().AccountLogin);
    }

    public override void destroy() 
    {
      if (refreshTimer != null) 
      {
        // Stopping the timer before disposing it keeps new callbacks from being scheduled while
        // the panel is torn down.
        refreshTimer.Change(-1, -1);
        refreshTimer.Dispose();
        refreshTimer = null;
      }
      // Unsubscribing detaches the panel from the session's trading cache, which otherwise keeps
      // calling these handlers.
      global::Charting.UserSession.Current.GetTradingCache().PositionOpened -= UpdateForeignExchangePositions;
      global::Charting.UserSession.Current.GetTradingCache().PositionUpdated -= UpdateForeignExchangePositions;
      global::Charting.UserSession.Current.GetTradingCache().PositionClosed -= NormolizePositionMessage;
      foreach (CurrencyExposure item in exposureBuckets.Values) 
      {
        item.ClearPositions();
      }
      exposureBuckets.Clear();
      base.destroy();
    }

    public override void RecalculateTotal() 
    {
      TotalsWithinGroupAdjustRelatively();
      base.RecalculateTotal();
    }

    /// <summary>
    /// Recomputes each bucket's totals over a snapshot array of the buckets, so buckets added
    /// meanwhile are not visited; any exception is swallowed and the remaining buckets are skipped.
    /// </summary>
    private void TotalsWithinGroupAdjustRelatively() {
      try 
      {
        if (exposureBuckets != null) 
        {
          var workList = new CurrencyExposure[exposureBuckets.Count];
          exposureBuckets.Values.CopyTo(workList, 0);

          for (int i = 0; i < workList.Length; i++) {
            workList[i].RecalculateTotals();
          }
        }
      } 
      catch
      {

      }
    }

    /// <summary>
    /// Перезагружает данные в панели
    /// </summary>
    public override async void populate() 
    {
      // isPropagatingAccounts stays true until the background work finishes, so selector changes
      // made during population are not forwarded to linked panels.
      isPropagatingAccounts = true;
      await RunPopulateAsync();

      isPropagatingAccounts = false;
    }

    /// <summary>
    /// Runs the population work on a pool thread and logs its exceptions instead of letting them
    /// escape the task.
    /// </summary>
    private Task RunPopulateAsync()
    {
      return Task.Run(() => 
      {
        try 
        {
          populateWork();
        } 
        catch (Exception ex) 
        {
          Utils.LogException(ex, "CurrencyExposurePanel::Populate");
        }
        return;
      });
    }

    /// <summary>
    /// Загрузка данных в таблицу + небольшая защита
    /// </summary>
    private void populateWork() 
    {
      // Nothing is loaded until the panel is Ready and the user session is ready.
      if (statusKind != PanelState.Ready)
        return;
      if (!global::Charting.UserSession.Current.IsReady)
        return;

      if (accountSelector != null && canLoadAccounts) 
      {
        try 
        {
          // isPopulatingUsers keeps filterChanged from reacting to the selector changes made
          // below.
          isPopulatingUsers = true;
          // The selector is primed with the first filtered login, or with none when the filter is
          // null or empty.
          accountSelector.PopulateUsers(selectedAccountLogins == null || selectedAccountLogins.Count == 0
                                        ? null : selectedAccountLogins[0],
                                        true);
          if (accountSelector.AccountLookup.AllowMultySelect) 
          {
            // In multi-select mode every filtered login is rejoined with the account separator and
            // selected; a null filter passes null.
            accountSelector.SetSelectedAccounts(Account.GetAccountsFromNames(selectedAccountLogins == null ? null : string.Join(Account.AccountsSeparator.ToString(), selectedAccountLogins)));
            accountSelector.ApplyDefaultSelection(false);
          }
        }
        catch{}
        finally
        {
          isPopulatingUsers = false;
        }
      }
      // Population always ends by requesting a full timer rebuild.
      needsRefresh = true;
      base.populate();
    }


    /// <summary>
    /// Создает все управляющие элементы на панели
    /// </summary>
    public override void jbInit()
    {
      base.jbInit();

      // The toolbar controls must exist before their visibility is adjusted.
      InitAcconutLinkingToolbarControls();
      AdjustAccountsToolbarToCurrentConditions();
    }

    private void InitAcconutLinkingToolbarControls()
    {
      toolBarPanel = new Panel();
      toolBarPanel.Dock = DockStyle.Top;
      toolBarPanel.Size = new Size(224, 26);
      this.Controls.Add(toolBarPanel);

      accountSelector = new UserSelector(global::Charting.UserSession.Current);
      accountSelector.Dock = DockStyle.Fill;
      // Accounts are loaded only when canLoadAccounts holds, but all accounts are selected either
      // way.
      if (canLoadAccounts)
        accountSelector.PopulateUsers(Utils.CurrentAccountLogin, true);
      accountSelector.SelectAllAccounts();
      accountSelector.UserChanged += filterChanged;
      accountSelector.RefreshTooltip();
      toolBarPanel.Controls.Add(accountSelector);

      InitializeSearchControl(null, null);
      SetUpSearchControl(null, toolBarPanel, false);
      // The selector's lookup becomes the panel's only account list box.
      AccountListBoxes.Clear();
      AccountListBoxes.Add(accountSelector.AccountLookup);
    }

    /// <summary>
    ///  Показва/скрива линковането за акаунти
    /// </summary>
    private void AdjustAccountsToolbarToCurrentConditions()
    {
      // The toolbar and the selector are shown only when accounts can be loaded.
      var visibility = toolBarPanel.Visible = 
        accountSelector.Visible = canLoadAccounts;

      this.ShowToolBar = visibility;

      SetUpSearchControl(null, toolBarPanel, false);
    }

    /// <summary>
    /// True only with an application, at least one cached account and developer mode off.
    /// </summary>
    private bool canLoadAccounts 
    {
      get 
      {
        return application != null && global::Charting.UserSession.Current.GetAccountCache().AccountCount > 0
               && !FeatureToggles.IsDeveloper();
      }
    }
    #region
    /// <summary>
    /// Full rebuild on the timer thread, run only when a refresh is requested and none is in
    /// progress. Under lockObject it saves group expansion, empties every bucket and row, re-adds
    /// all cached positions, recomputes totals, rebuilds groups and repaints. If the panel is
    /// destroyed mid-loop it returns with isIdle still false, so later ticks do nothing.
    /// </summary>
    private void updateListTimerCallback(object obj) 
    {
      lock (lockObject) {
      if (!needsRefresh) return;
      if (!isIdle) return;

      needsRefresh = false;
      isIdle = false;

      exposureGrid.SaveGroupExpansion();
      foreach (CurrencyExposure groupForeach in exposureBuckets.Values) {
        groupForeach.ClearPositions();
      }

      exposureBuckets.Clear();
      exposureGrid.ResetRows();
      exposureGrid.IsLiveUpdating = true;

    
      List<OrderTypes.Position2> orderedPQS = global::Charting.UserSession.Current.GetTradingCache().Positions;

      foreach (OrderTypes.Position2 position in orderedPQS) 
      {
        UpdateForeignExchangePosition(position);

        if (IsDestroyed) 
        {
          return;
        }
      }
      AggregateUpdateCalculatedTotals();
      exposureGrid.RebuildGroups(null);
      exposureGrid.IsLiveUpdating = false;
      exposureGrid.RequestRepaint();
      isIdle = true;
      }
    }

    #endregion
    public override String ToString() {
      return "EXPOSITIONPANEL";
    }
    // NOTE: The following procedure is required by the Windows Form Designer
    // It can be modified using the Windows Form Designer.  
    // Do not modify it using the code editor.
    private void InitializeComponent() {
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(292, 273);
      this.Name = "Exposure";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
    }

    /// <summary>
    /// Ignores selector events raised while users are being populated.
    /// </summary>
    private void filterChanged(object sender, EventArgs e) 
    {
      if (isPopulatingUsers)
        return;
      List<Account> accountCollection = accountSelector.SelectedAccounts;
      SetAccountFilter(accountCollection);
      if (!isPropagatingAccounts) 
      {
        // Broadcasts the selection to linked panels only when the change did not itself come from
        // account propagation.
        AccountLinking_Out(accountCollection);
      }
    }

    /// <summary>
    /// Устанавливает имя клиента в фильтр
    /// </summary>
    private void SetAccountFilter(List<Account> accountCollection) 
    {
      List<string> logins = null;
      if (selectedAccountLogins != null) 
      {
        logins = new List<string>();
      }
      if (Account.IsAllLookupAccount(accountCollection)) 
      {
        selectedAccountLogins = null;
      }
      else 
      {
        for (int i = 0; i < accountCollection.Count; i++) {
          if (logins == null) 
          {
            logins = new List<string>();
          }
          logins.Add(accountCollection[i].AccountLogin);
        }
        selectedAccountLogins = logins;
      }
      if (IsPopulated)
      {
        needsRefresh = true;
      }
    }

    public override void ReInitialize() 
    {
      base.ReInitialize();
      AdjustAccountsToolbarToCurrentConditions();

      if (application != null && canLoadAccounts) {
        accountSelector?.ApplyDefaultSelection(false);
      }
      // Clears the search target's padding after re-initialisation.
      findTarget.Padding = new Padding(0);
    }

    /// <summary>
    /// Локализация
    /// </summary>
    public override void Localize() {
      base.Localize();

      if (accountSelector != null) {
        accountSelector.RefreshTooltip();
      }
    }

    /// <summary>
    /// Applies accounts coming from a linked panel to the selector and the filter without
    /// forwarding them again.
    /// </summary>
    public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null) {
      base.AccountLinking_In(accounts, app);
      if (accountSelector != null) {
        accountSelector.SelectedAccounts = accounts;
      }
      SetAccountFilter(accounts);
    }

    /// <summary>
    /// Runs the population work synchronously on the calling thread and logs exceptions, unlike
    /// populate, which uses a pool thread.
    /// </summary>
    private void Populate() 
    {
      try 
      {
        populateWork();
      } 
      catch (Exception ex) 
      {
        Utils.LogException(ex, "CurrencyExposurePanel::Populate");
      }
    }
  }
}
