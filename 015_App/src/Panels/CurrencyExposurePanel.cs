/*
 * Shows a grid of per-currency exposure rows built from trading positions. Each forex position
 * adds to two rows, one keyed by its symbol's Exp1 and one by Exp2, while other shown positions
 * add only to the Exp2 row. Add, update and remove events from the pull manager feed
 * positionPositionHandler and positionPositionRemoved, which keep cExposuresPositions and the grid
 * in step under lockObject. An account filter combo narrows which positions are shown. Changing
 * the filter or the aggregate-by-currency setting queues ReloadPositions, which clears everything
 * and replays all positions through the add handler, and populate queues that same reload from a
 * background task.
 */
using AccountsPanel;
using AppSettings;
using Calendar;
using HotKeys;
using Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using AppContext = AppContext2.AppContext;

namespace Panels
{
    [ControlName("CurrencyExpositionPanel")]
    public class CurrencyExposurePanel : ApplicationPanel
    {
        /// <summary>
        /// When true, rows are keyed by currency alone, so positions of all accounts share one row;
        /// when false, the account id is part of the key and each account gets its own rows. Only
        /// callBack changes it, and only while the TERMINAL_HTML config value is on.
        /// </summary>
        private bool aggregateByCurrency;
        private Panel tredableComboHeader;
        /// <summary>
        /// Guards cExposuresPositions and the grid rows across the event handlers, the reload work
        /// item and updateCurrenciesTable. Monitor locks are re-entrant, so ReloadPositions can
        /// call positionPositionHandler while already holding it.
        /// </summary>
        private object lockObject;
        /// <summary>
        /// Maps keys of the form "&lt;Exp1 or Exp2&gt;$&lt;account id or empty&gt;" to their
        /// CurrencyExposureItem rows; the table is synchronized, but compound steps still take
        /// lockObject.
        /// </summary>
        private Hashtable cExposuresPositions;
        /// <summary>
        /// Set while PopulateThread refills the filter combo, so that FilterCombo_OnFilterChanged
        /// ignores the UserChanged events raised by that refill.
        /// </summary>
        private bool debounceFilter;
        /// <summary>
        /// False while ReloadPositions is rebuilding, so that callBack does not queue a second
        /// reload on top of a running one.
        /// </summary>
        private bool canRepopulate;
        private UserSelector tredableFilterCombo;
        /// <summary>
        /// Account codes that positions must match to be shown; null means no filter and every
        /// account passes, while an empty list lets nothing through.
        /// </summary>
        private List<string> selectedFilterAccounts;

        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            // The filter header is shown or hidden together with the toolbar, and the search
            // control gets the header only while the toolbar is visible.
            set
            {
                tredableComboHeader.Visible = base.ShowToolBar = value;
                SetUpSearchControl(null, this.ShowToolBar ? this.tredableComboHeader : null, false);
            }
        }
  
        /// <summary>
        /// Creates the shared state before InitializeComponent, builds the grid on a
        /// CurrencyExposureItem table, runs jbInit to add the filter header, and subscribes to
        /// position events. A single handler serves both new and updated positions, because it
        /// finds or creates the row and adds the position to it in both cases.
        /// </summary>
        public CurrencyExposurePanel(AppContext app)
            : base(app)
        {
            this.aggregateByCurrency = true;
            this.lockObject = new object();
            this.cExposuresPositions = Hashtable.Synchronized(new Hashtable());
            canRepopulate = true;
            this.InitializeComponent();
            this.BuildPopupMenu(true);

            this.query = true;
            this.SelectionState = new QuickTables.TradesGrid();
            this.SelectionState.SetTable(new CurrencyExposureItem(FeatureFlags.GetDataContainer()), this);
            this.SelectionState.ColorBackground = true;
            this.SelectionState.Dock = DockStyle.Fill;
            this.SelectionState.TypeAllRows = true;
            this.SelectionState.UseFilter = true;
            this.SelectionState.ToolStrip = toolStrip;
            this.SelectionState.AmountFormatter = new QuickTables.TradesGrid.AmountTextSetter(SetAmountText);
            this.Controls.Add(this.SelectionState);
            SelectionState.BringToFront();

            this.ResizePanel(794, 350);
            this.CenterOnOwner();
            jbInit();
            ProcessHotkeysMenu();
            // These three subscriptions are undone in destroy with freshly made delegates, which
            // .NET matches by target and method.
            AppContext.CurrentUser().FunctionAccess.GetPullManager().AddOnPosition(new PositionHandler(this.positionPositionHandler));
            AppContext.CurrentUser().FunctionAccess.GetPullManager().AddOnPositionUpdate(new PositionHandler(this.positionPositionHandler));
            AppContext.CurrentUser().FunctionAccess.GetPullManager().AddOnPositionRemoved(new PositionRemovedHandler(this.positionPositionRemoved));
            this.HelpTopic = "exposurePanel.helpIndex";
            UpdatePanelName();
        }

        public override string GetLinkingAccount()
        {
            return this.getAccount()?.ToString();
        }

        /// <summary>
        /// Returns the combo's selected item only when it is an Account. With no combo, no tree
        /// combo or a selection of another type the result is null, which GetLinkingAccount passes
        /// on as a null string.
        /// </summary>
        public override Account getAccount()
        {
            if (this.tredableFilterCombo != null && this.tredableFilterCombo.TreeCombo != null)
               return this.tredableFilterCombo.TreeCombo.SelectedItem as Account;
            return null;
        }
        #region ADDRESS PROPERTY
        /// <summary>
        /// Adds a hidden "account" property holding the combo's selected items, or an empty string
        /// when there is no combo. The aggregate-by-currency flag is added only when the
        /// TERMINAL_HTML config value is on. On any exception the getter reports it through
        /// Utils.ProcessException and returns null, and the setter ignores assignments, so saved
        /// values come back through callBack.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                try
                {
                    bool show = AppContext.CurrentUser().FunctionAccess.getBooleanConfigValue("TERMINAL_HTML", null);
                    ArrayList properties = base.Properties;
                    string CurrentAccounts = (this.tredableFilterCombo != null && tredableFilterCombo.TreeCombo != null) ? this.tredableFilterCombo.TreeCombo.SelectedItems : string.Empty;
                    DynProperty dProp = new DynProperty("account", CurrentAccounts, 3, "property.hidden");
                    properties.Add(dProp);
                    if (show)
                    {
                        dProp = new DynProperty("property.aggregateByCurrency", aggregateByCurrency, 4, "property.appearance");
                        dProp.SortIndex = 20;
                        properties.Add(dProp);
                    }
                    return properties;
                }
                catch (Exception x)
                {
                    Utils.ProcessException(x);
                    return null;
                }
            }

            set
            {
            }
        }

        /// <summary>
        /// Restores saved properties. Populate is started first. A non-empty saved "account" then
        /// seeds selectedFilterAccounts, only if no filter exists yet, and is selected in the
        /// combo, except under portal desk branding.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            populate();
            DynProperty prop = DynProperty.FindProperty(properties, "account");
            if (prop != null && prop.Value!=null && !string.IsNullOrEmpty(prop.Value.ToString()) && !BrandingSettings.IsPortalDesk())
            {   
                if (selectedFilterAccounts == null)
                {
                    selectedFilterAccounts = new List<string>() { prop.Value.ToString() };
                }
                this.tredableFilterCombo.SetAccount(prop.Value.ToString());
                
            }

            // The aggregate flag is taken only when it is a bool and TERMINAL_HTML is on;
            // otherwise it falls back to true. A changed mode needs a full reload because row keys
            // depend on it, but no reload is queued while one is already running.
            try
            {
                bool show = AppContext.CurrentUser().FunctionAccess.getBooleanConfigValue("TERMINAL_HTML", null);
                DynProperty agrByCurProp = DynProperty.FindProperty(properties, "property.aggregateByCurrency");
                if (agrByCurProp?.Value is bool && show)
                {
                    aggregateByCurrency = (bool)agrByCurProp.Value;
                    if(canRepopulate)
                        Utils.QueueWorkItem(new WorkItem(new WaitCallback(ReloadPositions), null));
                }
                else aggregateByCurrency = true;
                // Calling the filter handler directly recomputes selectedFilterAccounts from the
                // combo and queues a reload if the panel is populated; any exception in this block
                // is swallowed.
                this.FilterCombo_OnFilterChanged(this, EventArgs.Empty);
            }
            catch { }
        }

        /// <summary>
        /// Reloads the panel icon and bitmap from the same resource and passes the theme change on
        /// to the filter combo when it exists.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            PanelIcon = Localizer.GetIcon("resources.Panels.exposurePanel.ico");
            PrimaryBitmap = Localizer.GetBitmap("resources.Panels.exposurePanel.ico");
            if (this.tredableFilterCombo != null)
            {
                this.tredableFilterCombo.ThemeChanged();
            }
        }
        #endregion
        public override string PanelHeader
        {
            get { return Localizer.GetMessage("panel.exposition");  }
        }
        /// <summary>
        /// Locks every row unless all rows report IsFeatureEnabled, and gives the grid table a
        /// single currency only in that all-enabled case. With no rows, nothing is locked and the
        /// table's currency list is only cleared.
        /// </summary>
        private void updateCurrenciesTable()
        {
            try
            {
                bool b = true;
                string curr = "";
                CurrencyExposureItem collection;
                lock (lockObject)
                {

                    foreach (object obj in cExposuresPositions.Values)
                    {
                        // b turns false at the first disabled row and stays false, so curr ends as
                        // PositionCurrencies[0] of the last row visited while b was still true.
                        b &= ((CurrencyExposureItem)obj).IsFeatureEnabled;
                        if (b)
                        {
                            curr = ((CurrencyExposureItem)obj).PositionCurrencies[0];
                        }
                    }

                    foreach (object obj in cExposuresPositions.Values)
                        ((CurrencyExposureItem)obj).IsLocked = b == false;
                }
                // The grid's table receives the current aggregate mode and its currency list is
                // rebuilt outside lockObject. The list is emptied, then given curr only when all
                // rows are enabled and a currency was found.
                collection = this.SelectionState.TabTable as CurrencyExposureItem;
                collection.AggregateByCurrency = aggregateByCurrency;
                if (collection != null)
                {
                    collection.PositionCurrencies.Clear();
                    if (b && curr != "")
                        collection.PositionCurrencies.Add(curr);
                }
            }
            catch (Exception x)
            {
                Utils.ProcessException(x);
            }
        }
        /// <summary>
        /// Each row whose Positions contains the removed position's symbol code gets
        /// removePosition. When that returns true, the row leaves the grid and its key is
        /// collected. Each matching row fires an update either way.
        /// </summary>
        private void positionPositionRemoved(DataCache sender, IPosition position)
        {
            List<string> removed = new List<string>();
            lock (lockObject)
            {
                foreach (DictionaryEntry entry in cExposuresPositions)
                {
                    string security = (string)entry.Key;
                    CurrencyExposureItem el = (CurrencyExposureItem)entry.Value;
                    if (el.Positions.ContainsKey(((Order)position).GetSymbolCode()))
                    {
                        if (el.removePosition(position))
                        {
                            SelectionState.RemovePositionList(el.ItemId);
                            removed.Add(security);
                        }
                        el.fireUpdate();
                    }
                }
            }
            // remove securities from hashtable - no more position
            lock (lockObject)
            {
                // Keys are removed in this second pass because removing from a Hashtable while a
                // foreach enumerates it throws InvalidOperationException.
                for (int i = 0; i < removed.Count; i++)
                { 
                    cExposuresPositions.Remove(removed[i]);
                }
            }
            // Row currencies and lock states are recomputed after every removal event, even when
            // no row matched.
            updateCurrenciesTable();
        }
        /// <summary>
        /// Positions failing ShouldShowPosition add nothing, but updateCurrenciesTable still runs
        /// at the end.
        /// </summary>
        private void positionPositionHandler(DataCache sender, IPosition position)
        {
            if (ShouldShowPosition(position))
            {
                string baseCode = ((Order)position).GetCommoditySymbol().Exp1;
                string basecurr = ((Order)position).GetCommoditySymbol().Exp2;
                string hindex;
                string hindex2;
                // Each key joins the symbol part with "$" and adds the account id only when not
                // aggregating. With Exp1 "X", Exp2 "Y" and account id 7, aggregated keys are "X$"
                // and "Y$"; otherwise they are "X$7" and "Y$7".
                hindex = ((Order)position).GetCommoditySymbol().Exp1 + "$" + (this.aggregateByCurrency ? "" : ((Order)position).GetAccountId().ToString());
                hindex2 = ((Order)position).GetCommoditySymbol().Exp2 + "$" + (this.aggregateByCurrency ? "" : ((Order)position).GetAccountId().ToString());
                lock (lockObject)
                {
                // Only forex symbols add to an Exp1 row; every shown position, forex or not, goes
                // on to the Exp2 row below.
                if (((Order)position).GetCommoditySymbol().isForexSymbol())
                {
                    // ContainsKey and the insert below both run while lockObject is held.
                    if (cExposuresPositions.ContainsKey(hindex))
                    {
                        // An existing row takes the position and fires an update; a position
                        // update also arrives here and goes through the same addPosition call.
                        CurrencyExposureItem el1 =
                            (CurrencyExposureItem)cExposuresPositions[hindex];
                        el1.addPosition(position);
                        el1.fireUpdate();
                    }
                    else
                    {
                        // A new row is created for the key's currency, carrying the position's
                        // account and the current aggregate mode, before it is stored and shown.
                        CurrencyExposureItem el1 =
                            new CurrencyExposureItem(baseCode,
                                                      FeatureFlags.GetDataContainer(), ((Order)position).GetAccount(),
                                                      aggregateByCurrency);
                        el1.addPosition(position);
                        // The row is stored and added to the grid while the lock is held.
                        lock (lockObject)
                        {
                            cExposuresPositions[hindex] = el1;
                        }
                        SelectionState.AddPositionList(el1);
                    }
                }
                // The Exp2 row follows the same find-or-create steps as the Exp1 row.
                if (cExposuresPositions.ContainsKey(hindex2))
                {
                    CurrencyExposureItem el2 = (CurrencyExposureItem)cExposuresPositions[hindex2];
                    el2.addPosition(position);
                    el2.fireUpdate();
                }
                else
                {
                    CurrencyExposureItem el2 = new CurrencyExposureItem(basecurr,
                                                        FeatureFlags.GetDataContainer(), ((Order)position).GetAccount(), aggregateByCurrency);
                    el2.addPosition(position);
                    lock (lockObject)
                    {
                        cExposuresPositions[hindex2] = el2;
                    }
                    SelectionState.AddPositionList(el2);
                }
                }

            }
            updateCurrenciesTable();
        }
        /// <summary>
        /// Index instruments and temporary symbols are never shown. Otherwise a null filter shows
        /// every position, and a filter list shows only positions whose account code string is in
        /// it.
        /// </summary>
        public bool ShouldShowPosition(IPosition position)
        {
            if (((Order)position).Instrument.InstrType == InstrumentTypeEnum.INDICES)
            {
                return false;
            }
            if (((Order)position).IsTempSymbol())
            {
                return false;
            }

            if (selectedFilterAccounts == null)
            {
                return true;
            }

            return selectedFilterAccounts.Contains(((Order)position).GetAccountCode().ToString());
        }

        /// <summary>
        /// Unsubscribes first so later position events no longer reach this panel. Each row's
        /// positions are then cleared before the table is emptied.
        /// </summary>
        public override void destroy()
        { 
            AppContext.CurrentUser().FunctionAccess.GetPullManager().RemoveOnPosition(new PositionHandler(this.positionPositionHandler));
            AppContext.CurrentUser().FunctionAccess.GetPullManager().RemoveOnPositionUpdate(new PositionHandler(this.positionPositionHandler));
            AppContext.CurrentUser().FunctionAccess.GetPullManager().RemoveOnPositionRemoved(new PositionRemovedHandler(this.positionPositionRemoved));
            foreach (CurrencyExposureItem el in cExposuresPositions.Values)
            {
                el.ClearPositions();
            }
            cExposuresPositions.Clear();
            base.destroy();
        }
        /// <summary>
        /// Row totals are recalculated before the base class totals.
        /// </summary>
        public override void RecalculateTotal()
        {
            RecalculateTotalHandler();
            base.RecalculateTotal();
        }
        /// <summary>
        /// Copies the rows into an array first, so recalculation works on a snapshot of the table.
        /// Any exception is swallowed, and the remaining rows are skipped.
        /// </summary>
        private void RecalculateTotalHandler()
        {
            try
            {
                if (cExposuresPositions != null)
                {
                    CurrencyExposureItem[] a =
                        new CurrencyExposureItem[cExposuresPositions.Count];
                    cExposuresPositions.Values.CopyTo(a, 0);
                    for (int i = 0; i < a.Length; i++)
                    {
                        a[i].RecalculateTotals();
                    }
                }
            }
            catch { }
        }
        /// <summary>
        /// Runs PopulateThread on a thread-pool task and keeps processing true until it finishes.
        /// Being async void, it cannot be awaited by callers; exceptions inside the task go to
        /// Utils.ProcessException.
        /// </summary>
        public async override void populate()
        {
            processing = true;
            await PopulateAsync();
            processing = false;
        }

        private Task PopulateAsync()
        {
            return Task.Run(() =>
            {
                try
                {
                    PopulateThread();
                }
                catch (Exception x)
                {
                    Utils.ProcessException(x, "CurrencyExposurePanel::Populate");
                }

            });
        }
   
        /// <summary>
        /// Does nothing unless the panel is Active and data initialization has completed. When the
        /// filter is visible, the combo is refilled around the first filter account, or null when
        /// there is none. A planar combo also gets all filter accounts selected. debounceFilter
        /// blocks the resulting change events and is cleared in finally even on failure.
        /// </summary>
        private void PopulateThread()
        {
            if (this.Status != PanelEnums.PanelStatus.Active)
                return;
            if (!AppContext.CurrentUser().FunctionAccess.IsDataInitializationCompleted())
                return;
            if (tredableFilterCombo != null && this.visibleFilter)
            {
                try
                {
                    this.debounceFilter = true;
                    this.tredableFilterCombo.PopulateUsers((selectedFilterAccounts == null || selectedFilterAccounts.Count == 0) ? null : selectedFilterAccounts[0], true);
                    if (this.tredableFilterCombo.TreeCombo.isPlanarCombo)
                    {
                        this.tredableFilterCombo.SelectAccounts(selectedFilterAccounts);
                        this.tredableFilterCombo.RefreshUsers(false);
                    }
                }
                catch {}
                finally
                {
                    this.debounceFilter = false;
                }
            }
                 
            // The reload is queued as a work item rather than run here, and the base populate runs
            // straight after queuing it.
            Utils.QueueWorkItem(new WorkItem(new WaitCallback(ReloadPositions), null));
            base.populate();
        }

        public override void jbInit()
        {
            base.jbInit();
            InitializeFilterHeader();
            UpdateFilterVisibility();
        }

        /// <summary>
        /// Builds a 26-pixel header docked at the top and fills it with the user selector. The
        /// combo starts at "All", which FilterCombo_OnFilterChanged reads as no filter, and its
        /// tree combo becomes the only entry in agents.
        /// </summary>
        private void InitializeFilterHeader()
        {
            this.tredableComboHeader = new System.Windows.Forms.Panel();
            this.tredableComboHeader.Dock = DockStyle.Top;
            this.tredableComboHeader.Size = new System.Drawing.Size(224, 26);
            this.Controls.Add(tredableComboHeader);
            this.tredableFilterCombo = new UserSelector(FeatureFlags.FunctionAccess);
            //User Selector
            this.tredableFilterCombo.Dock = DockStyle.Fill;
            if (visibleFilter)
            {
                tredableFilterCombo.PopulateUsers(Utils.DefaultFilterUser, true);
            }
            this.tredableFilterCombo.SelectedLogins = "All";      
            this.tredableFilterCombo.UserChanged += this.FilterCombo_OnFilterChanged;
            this.tredableFilterCombo.UpdateTooltip();
            this.tredableComboHeader.Controls.Add(tredableFilterCombo);
            //FILTER SECTION
            InitializeSearchControl(null, null);
            SetUpSearchControl(null, this.tredableComboHeader, false);
            //INITIALIZE AGENTS LIST
            agents.Clear();
            agents.Add(this.tredableFilterCombo.TreeCombo);
            
        }

        /// <summary>
        /// showFilter and the visibility of the header and the combo all follow visibleFilter, and
        /// then the search control is set up again with the header.
        /// </summary>
        private void UpdateFilterVisibility()
        {
            this.showFilter = this.tredableComboHeader.Visible = this.tredableFilterCombo.Visible = visibleFilter;
            SetUpSearchControl(null, this.tredableComboHeader, false);
        }

        /// <summary>
        /// True only when FeatureFlags exists, the permissions allow filtering users and the
        /// branding is not portal desk.
        /// </summary>
        private bool visibleFilter
        {
            get
            {
                return FeatureFlags != null && FeatureFlags.FunctionAccess.GetPermissions().CanFilterUsers() && !BrandingSettings.IsPortalDesk();
            }
        }

        /// <summary>
        /// Rebuilds all rows under lockObject. Refreshing is suspended, and existing rows and grid
        /// rows are cleared. Every position from the pull manager is then replayed through
        /// positionPositionHandler, so the current filter and aggregate mode apply to each one.
        /// </summary>
        private void ReloadPositions(object obj)
        {
            lock (lockObject)
            {
            canRepopulate = false;
            SelectionState.SuspendRefresh();
            foreach (CurrencyExposureItem el in cExposuresPositions.Values)
            {
                el.ClearPositions();
            }
            cExposuresPositions.Clear();
            SelectionState.ClearRows();
            SelectionState.Loading = true;
            foreach (IPosition position in FeatureFlags.FunctionAccess.GetPullManager().GetPositions())
            {
                positionPositionHandler(((DataCacheBusinessObject)position).DataCache, position);
                // Once the panel starts closing, the loop stops at once and the refresh steps
                // below are not reached.
                if (closing)
                {
                    return;
                }
            }
            // Refresh resumes and loading ends only after all positions have been replayed, and
            // the view is redrawn once.
            SelectionState.ResumeRefresh(null);
            SelectionState.Loading = false;
            SelectionState.RefreshView();
            canRepopulate = true;
            }
        }

        /// <summary>
        /// Returns a fixed identifier rather than a description of the panel's contents.
        /// </summary>
        public override string ToString()
        {
            return "EXPOSITIONPANEL";
        }

        private void InitializeComponent()
        {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.Name = "Exposure";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;   
        }
        /// <summary>
        /// Fired when filter changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FilterCombo_OnFilterChanged(object sender, EventArgs e)
        {
            // Change events raised while PopulateThread refills the combo are ignored here.
            if (debounceFilter) return;
            // accounts starts as an empty list only when a filter already exists. With no filter
            // and an empty selection it stays null, so every account keeps showing. With an
            // existing filter, an empty selection gives an empty list that shows nothing.
            List<string> accounts = null;
            if (selectedFilterAccounts != null)
            {
                accounts = new List<string>();
            }

            string userFilterStr = this.tredableFilterCombo.SelectedLogins;
            if (userFilterStr == "All")
            {
                selectedFilterAccounts = null;
            }
            else
            {
                // Comma-separated entries are taken one by one. An entry in brackets names a group
                // and is replaced by the accounts the security group factory returns for it, so
                // "A,[G]" becomes A followed by each account of G.
                string[] args = userFilterStr.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < args.Length; i++)
                {
                    if (accounts == null)
                        accounts = new List<string>();

                    if (args[i].StartsWith("["))//is validgroup selected
                    {
                        string[] elements = FeatureFlags.FunctionAccess.GetSecurityGroupFactory().ConvertExtUIToString(args[i].TrimStart('[').TrimEnd(']'));
                        for (int j = 0; j < elements.Length; j++)
                        {
                            accounts.Add(elements[j]);                           
                        }
                    }
                    else
                        accounts.Add(args[i]);
                }
                selectedFilterAccounts = accounts;
            }
            // Positions are reloaded only once the panel has been populated, while the selection
            // string is sent out for account linking in every case.
            if (IsPopulated)
            {
                Utils.QueueWorkItem(new WorkItem(new WaitCallback(ReloadPositions), null));
            }
            this.AccountLinking_Out(userFilterStr);
        }
        /// <summary>
        /// After base reinitialization the filter visibility is recomputed, the combo's users are
        /// refreshed when filtering is allowed, and the panel padding is set to zero.
        /// </summary>
        public override void ReInitialize()
        {
            base.ReInitialize();
            UpdateFilterVisibility();
            if (FeatureFlags != null && visibleFilter)
            {
                tredableFilterCombo?.RefreshUsers(false);
            }
            this.RWPanel.Padding = new Padding(0);
        }
        /// <summary>
        /// The combo tooltip is refreshed along with the rest of the localized text.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (tredableFilterCombo != null)
            {
                this.tredableFilterCombo.UpdateTooltip();
            }
        }

        /// <summary>
        /// An incoming linked account replaces the combo's selected logins; this method queues no
        /// reload itself.
        /// </summary>
        public override void AccountLinking_In(string account, ApplicationPanel app = null)
        {
            base.AccountLinking_In(account, app);
            if (this.tredableFilterCombo != null)
            {
                this.tredableFilterCombo.SelectedLogins = account;
            }
        }
    }
}
