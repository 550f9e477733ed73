/*
 * Embedded grid panels that show only the accounts a caller picks. Each class wraps an existing
 * trading panel, turns off its standalone window features in the constructor, and keeps a private
 * account list. The base panel's initial data (accounts, positions or orders) and its live cache
 * events are filtered against that list before they reach the base code. Callers must call the
 * matching Set…Accounts method to store the list and rebuild the grid. Until then the list is
 * empty, so every filter rejects everything and the grid stays blank. The Refresh…Grid methods
 * only call PositionStore.RefreshAlerts and never re-apply the filter.
 */
namespace App.Omnibus.Panels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Asset-balances view limited to the chosen accounts, with a fixed column layout set up in the
    /// constructor.
    /// </summary>
    [ScreenNameAttribute("OmnibusAssetBalancesPanel")]
    class OmnibusAssetBalancesPanel : global::Positions.AssetBalancesPanel
    {
        /// <summary>
        /// Filter set used by every override below. Set…Accounts stores the caller's list object
        /// itself, not a copy, so later changes the caller makes to that list change what passes
        /// the filter.
        /// </summary>
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusAssetBalancesPanel(global::Charting.AppContext application) : base(application)
        {
            // Embeds the panel as a borderless child control docked to the bottom and disables
            // tab, column-picker, row-pane, linking, import/export and toolbar features.
            TopLevel = false;
            this.Dock = DockStyle.Bottom;
            allowAddTabs = allowCloseTabs = false;
            allowSelectColumns = false;
            allowRowPane = false;
            allowTablesAutoScrolling = false;
            SupportsLinking = false;
            showMinMaxRows = false;
            this.Visible = true;
            panelForm1_5 = true;
            FormBorderStyle = FormBorderStyle.None;
            useFilterBox = true;
            SaveDeafaultSettings(true);
            showImportExport = false;
            ShowToolBar = false;

            #region [ setup panel columns ]

            // A column's position in this array becomes its DisplayIndex. For example, column 43
            // sits at position 3, so its DisplayIndex is 3. Every column whose index is absent is
            // marked Hidden. Indices past the column count are never reached by the loop and have
            // no effect.
            int[] indivis = { 1, 2, 6, 43, 61, 20, 3, 36, 84, 24,
                74, 34, 92, 5, 4, 11, 10, 29, 31 };

            for (int i = 0; i < PositionStore.tableColumns.Count; i++)
                if (indivis.Contains(i))
                    PositionStore.tableColumns[i].DisplayIndex = Array.FindIndex(indivis, w => w == i);
                else
                    PositionStore.tableColumns[i].Hidden = true;

            // Second pass: each column's Visible is true only for these eight indices, which all
            // also appear in indivis. Columns listed in indivis but not here keep their display
            // order with Visible false.
            int[] visColIndex = { 1, 2, 20, 3, 36, 5, 11, 10 };

            for (int i = 0; i < PositionStore.tableColumns.Count; i++)
                PositionStore.tableColumns[i].Visible = visColIndex.Contains(i);

            PositionStore.ToggleInsColumn();
            PositionStore.ToggleSumColumn();

            #endregion
        }

        /// <summary>
        /// activate panel by selected accounts
        /// </summary>
        public void SetAssetBalancesAccounts(List<com.TalnoNor.Trading.cache.Account> accountsList)
        {
            // The list must be stored before populate runs, because populate reaches the
            // GetAccounts and event overrides that read accountsList.
            this.accountsList = accountsList;
            this.populate();
        }

        /// <summary>
        /// Redraws alert state only. It does not re-filter rows, so a new account selection needs
        /// Set…Accounts instead.
        /// </summary>
        public void RefreshAssetBalancesGrid()
        {
            PositionStore.RefreshAlerts();
        }
        protected override void MultiDataCache_OnAddAccountEvent(global::TradeHistory.DataCache2 sender, com.TalnoNor.Trading.cache.Account acc)
        {
            // An account added to the cache is forwarded only if the chosen list already holds it
            // (List.Contains, so Account's Equals decides). An account chosen after it arrives
            // appears only after the next populate.
            if (accountsList.Contains(acc))
                base.MultiDataCache_OnAddAccountEvent(sender, acc);
        }

        protected override List<com.TalnoNor.Trading.cache.Account> GetAccounts()
        {
            // Intersects the base account list with the chosen list in the base's order. Chosen
            // accounts the base does not return are dropped, unlike SelectedAccounts in
            // OmnibusAssetsPanel.
            List<com.TalnoNor.Trading.cache.Account> accountList = new List<com.TalnoNor.Trading.cache.Account>();
            foreach (var account in base.GetAccounts())
            {
                if (accountsList.Contains(account))
                    accountList.Add(account);
            }
            return accountList;
        }
    }

    /// <summary>
    /// Assets view limited to the chosen accounts. It keeps the base column layout.
    /// </summary>
    [ScreenNameAttribute("OmnibusAssetsPanel")]
    class OmnibusAssetsPanel : global::App.Panels.AssetsPanel
    {
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusAssetsPanel(global::Charting.AppContext application) : base(application)
        {
            TopLevel = false;
            this.Dock = DockStyle.Bottom;
            allowAddTabs = allowCloseTabs = false;
            allowSelectColumns = false;
            allowRowPane = false;
            allowTablesAutoScrolling = false;
            SupportsLinking = false;
            showMinMaxRows = false;
            this.Visible = true;
            panelForm1_5 = true;
            FormBorderStyle = FormBorderStyle.None;
            useFilterBox = true;
            SaveDeafaultSettings(true);
            showImportExport = false;
            ShowToolBar = false;
        }

        /// <summary>
        /// activate panel by selected accounts
        /// </summary>
        public void SetAssetsAccounts(List<com.TalnoNor.Trading.cache.Account> accountsList)
        {
            this.accountsList = accountsList;
            this.populate();
        }

        public void RefreshAssetsGrid()
        {
            PositionStore.RefreshAlerts();
        }

        /// <summary>
        /// Rows for accounts outside the chosen list are neither added nor updated.
        /// </summary>
        protected override void AddOrUpdateRows(com.TalnoNor.Trading.cache.Account account)
        {
            if (accountsList.Contains(account))
                base.AddOrUpdateRows(account);
        }

        /// <summary>
        /// Reports every chosen account, whether or not the cache holds data for it.
        /// </summary>
        public override List<com.TalnoNor.Trading.cache.Account> SelectedAccounts()
        {
            // A new list is returned, so a caller that edits the result does not change
            // accountsList.
            return new List<com.TalnoNor.Trading.cache.Account>(accountsList);
        }
    }

    /// <summary>
    /// Filled-orders view that passes on only the trades whose Account is in the chosen list. It
    /// sets no toolbar flag.
    /// </summary>
    [ScreenNameAttribute("OmnibusFilledOrdersPanel")]
    class OmnibusFilledOrdersPanel : global::App.Panels.FilledOrdersPanel
    {
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusFilledOrdersPanel(global::Charting.AppContext application) : base(application)
        {
            TopLevel = false;
            this.Dock = DockStyle.Bottom;
            allowAddTabs = allowCloseTabs = false;
            allowSelectColumns = false;
            allowRowPane = false;
            allowTablesAutoScrolling = false;
            SupportsLinking = false;
            showMinMaxRows = false;
            this.Visible = true;
            panelForm1_5 = true;
            FormBorderStyle = FormBorderStyle.None;
            useFilterBox = true;
            SaveDeafaultSettings(true);
            showImportExport = false;
        }

        /// <summary>
        /// activate panel by selected accounts
        /// </summary>
        public void SetFilledOrdersAccounts(List<com.TalnoNor.Trading.cache.Account> accountsList)
        {
            this.accountsList = accountsList;
            this.populate();
        }

        public void RefreshFilledOrdersGrid()
        {
            PositionStore.RefreshAlerts();
        }

        /// <summary>
        /// Filters each incoming trade by trade.Account before the base adds it to the grid.
        /// </summary>
        protected override void MultiDataCache_AddNewTradeEvent(global::TradeHistory.DataCache2 sender, global::Trading.Orders.TradeExecution trade)
        {
            if (accountsList.Contains(trade.Account))
                base.MultiDataCache_AddNewTradeEvent(sender, trade);
        }
    }

    /// <summary>
    /// Order-book view that filters incoming order-history entries by their Account.
    /// </summary>
    [ScreenNameAttribute("OmnibusOrderBookPanel")]
    class OmnibusOrderBookPanel : global::App.Panels.OrderBookPanel
    {
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusOrderBookPanel(global::Charting.AppContext application) : base(application)
        {
            TopLevel = false;
            this.Dock = DockStyle.Bottom;
            allowAddTabs = allowCloseTabs = false;
            allowSelectColumns = false;
            allowRowPane = false;
            allowTablesAutoScrolling = false;
            SupportsLinking = false;
            showMinMaxRows = false;
            this.Visible = true;
            panelForm1_5 = true;
            FormBorderStyle = FormBorderStyle.None;
            useFilterBox = true;
            SaveDeafaultSettings(true);
            showImportExport = false;
        }

        protected override void BaseDataCache_AddOrderHistoryEvent(global::TradeHistory.DataCache2 sender, com.TalnoNor.Trading.cache.OrderHistory orderHistory)
        {
            // Order-history entries for other accounts are dropped before the base handles them.
            if (accountsList.Contains(orderHistory.Account))
                base.BaseDataCache_AddOrderHistoryEvent(sender, orderHistory);
        }

        public override void populate()
        {
            base.populate();
        }
        /// <summary>
        /// activate panel by selected accounts
        /// </summary>
        public void SetOrderBookAccounts(List<com.TalnoNor.Trading.cache.Account> accountsList)
        {
            this.accountsList = accountsList;
            this.populate();
        }

        public void RefreshOrderBookGrid()
        {
            PositionStore.RefreshAlerts();
        }
    }

    /// <summary>
    /// Orders view that filters both the initial order list and later add/remove events by
    /// order.GetAccount(), so the grid and live updates use one test.
    /// </summary>
    [ScreenNameAttribute("OmnibusOrdersPanel")]
    class OmnibusOrdersPanel : global::Positions.OrdersPanel
    {
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusOrdersPanel(global::Charting.AppContext application) : base(application)
        {
            TopLevel = false;
            this.Dock = DockStyle.Bottom;
            allowAddTabs = allowCloseTabs = false;
            allowSelectColumns = false;
            allowRowPane = false;
            allowTablesAutoScrolling = false;
            SupportsLinking = false;
            showMinMaxRows = false;
            this.Visible = true;
            panelForm1_5 = true;
            FormBorderStyle = FormBorderStyle.None;
            useFilterBox = true;
            SaveDeafaultSettings(true);
            showImportExport = false;
        }

        /// <summary>
        /// activate panel by selected accounts
        /// </summary>
        public void SetOrdersAccounts(List<com.TalnoNor.Trading.cache.Account> accountsList)
        {
            this.accountsList = accountsList;
            this.populate();
        }

        public void RefreshOrdersGrid()
        {
            PositionStore.RefreshAlerts();
        }

        protected override List<global::OrderTypes.ProtectiveOrder> GetOrdersList(bool activeOnly)
        {
            var list = new List<global::OrderTypes.ProtectiveOrder>();
            // activeOnly is passed through unchanged. Filtering happens after the base builds its
            // list and keeps the base's order.
            foreach (var order in base.GetOrdersList(activeOnly))
                if (accountsList.Contains(order.GetAccount()))
                    list.Add(order);
            return list;
        }

        protected override void BaseDataCache_AddOrderEvent(global::TradeHistory.DataCache2 sender, global::OrderTypes.ProtectiveOrder order)
        {
            if (accountsList.Contains(order.GetAccount()))
                base.BaseDataCache_AddOrderEvent(sender, order);
        }

        /// <summary>
        /// Removals for orders of accounts outside the list are ignored, as their adds were.
        /// </summary>
        protected override void BaseDataCache_RemoveOrderEvent(global::TradeHistory.DataCache2 sender, global::OrderTypes.ProtectiveOrder order)
        {
            if (accountsList.Contains(order.GetAccount()))
                base.BaseDataCache_RemoveOrderEvent(sender, order);
        }
    }

    /// <summary>
    /// Positions view that filters the initial position list and position add/remove events by
    /// position.GetAccount().
    /// </summary>
    [ScreenNameAttribute("OmnibusPositionsPanel")]
    class OmnibusPositionsPanel : global::Positions.PositionsPanel
    {
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusPositionsPanel(global::Charting.AppContext application) : base(application, true)
        {
            TopLevel = false;
            this.Dock = DockStyle.Bottom;
            allowAddTabs = allowCloseTabs = false;
            allowSelectColumns = false;
            allowRowPane = false;
            allowTablesAutoScrolling = false;
            SupportsLinking = false;
            showMinMaxRows = false;
            this.Visible = true;
            panelForm1_5 = true;
            FormBorderStyle = FormBorderStyle.None;
            useFilterBox = true;
            SaveDeafaultSettings(true);
            showImportExport = false;
        }

        /// <summary>
        /// activate panel by selected accounts
        /// </summary>
        public void SetPositionsAccounts(List<com.TalnoNor.Trading.cache.Account> accountsList)
        {
            this.accountsList = accountsList;
            this.populate();
        }

        public void RefreshPositionsGrid()
        {
            PositionStore.RefreshAlerts();
        }

        /// <summary>
        /// Keeps the positions whose account is one of the chosen ones (a position's own account).
        /// </summary>
        protected override List<global::OrderTypes.Position2> GetPositionList()
        {
            var list = new List<global::OrderTypes.Position2>();
            foreach (var pos in base.GetPositionList())
                if (accountsList.Contains(pos.GetAccount()))
                    list.Add(pos);
            return list;
        }

        /// <summary>
        /// Uses the same account test as GetPositionList, so live updates match the
        /// initial fill.
        /// </summary>
        protected override void BaseDataCache_AddPositionEvent(global::TradeHistory.DataCache2 sender, global::OrderTypes.Position2 position)
        {
            if (accountsList.Contains(position.GetAccount()))
                base.BaseDataCache_AddPositionEvent(sender, position);
        }

        protected override void BaseDataCache_RemovePositionEvent(global::TradeHistory.DataCache2 sender, global::OrderTypes.Position2 position)
        {
            // Same test as the add handler, so a position is removed only if it could have been
            // added.
            if (accountsList.Contains(position.GetAccount()))
                base.BaseDataCache_RemovePositionEvent(sender, position);
        }
    }
}
