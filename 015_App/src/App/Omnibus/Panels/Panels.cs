namespace App.Omnibus.Panels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Asset balances panel that lists only the accounts handed to SetAssetBalancesAccounts. It
    /// starts with an empty list, so no rows appear until that call.
    /// </summary>
    [ControlName("OmnibusAssetBalancesPanel")]
    class OmnibusAssetBalancesPanel : AccountsUi.AssetBalancesPanel
    {
        /// <summary>
        /// Membership is tested with List.Contains, so an account matches only if it is equal to an
        /// instance in this list.
        /// </summary>
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusAssetBalancesPanel(AppContext2.AppContext application) : base(application)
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
            // The flags above are set before this call, so the saved defaults include them.
            SaveDeafaultSettings(true);
            showImportExport = false;
            ShowToolBar = false;

            #region [ setup panel columns ]

            // The order of this array is the display order: each listed column gets its position
            // here as DisplayIndex. For example, column 43 gets 3 and column 61 gets 4. Any column
            // not listed is hidden.
            int[] indivis = { 1, 2, 6, 43, 61, 20, 3, 36, 84, 24,
                74, 34, 92, 5, 4, 11, 10, 29, 31 };

            for (int i = 0; i < childGridInfo.tableColumns.Count; i++)
                if (indivis.Contains(i))
                    childGridInfo.tableColumns[i].DisplayIndex = Array.FindIndex(indivis, w => w == i);
                else
                    childGridInfo.tableColumns[i].Hidden = true;

            // Columns shown initially. Every index here also appears in the array above, so none
            // of them is hidden.
            int[] visColIndex = { 1, 2, 20, 3, 36, 5, 11, 10 };

            for (int i = 0; i < childGridInfo.tableColumns.Count; i++)
                childGridInfo.tableColumns[i].Visible = visColIndex.Contains(i);

            childGridInfo.ToggleInsColumn();
            childGridInfo.ToggleSumColumn();

            #endregion
        }

        /// <summary>
        /// activate panel by selected accounts
        /// </summary>
        public void SetAssetBalancesAccounts(List<com.TalnoNor.Trading.cache.Account> accountsList)
        {
            // Keeps the caller's list itself, not a copy, so the caller's later changes to it also
            // change the filter. A null list would make later Contains calls throw.
            this.accountsList = accountsList;
            // Repopulates so rows from the previous account set are rebuilt against the new list.
            this.populate();
        }

        public void RefreshAssetBalancesGrid()
        {
            childGridInfo.SetFilterStrings();
        }
        /// <summary>
        /// Accounts added to the cache are ignored unless they are in the chosen list.
        /// </summary>
        protected override void MultiDataCache_OnAddAccountEvent(DataCache sender, com.TalnoNor.Trading.cache.Account acc)
        {
            if (accountsList.Contains(acc))
                base.MultiDataCache_OnAddAccountEvent(sender, acc);
        }

        /// <summary>
        /// Narrows the base account list to the chosen accounts and keeps the base order. An empty
        /// chosen list gives an empty result.
        /// </summary>
        protected override List<com.TalnoNor.Trading.cache.Account> GetAccounts()
        {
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
    /// Assets panel limited to the accounts passed to SetAssetsAccounts. It has no column setup of
    /// its own.
    /// </summary>
    [ControlName("OmnibusAssetsPanel")]
    class OmnibusAssetsPanel : global::Panels.AssetsPanel
    {
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusAssetsPanel(AppContext2.AppContext application) : base(application)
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
            // Stores the caller's list by reference, as in the asset balances panel.
            this.accountsList = accountsList;
            this.populate();
        }

        public void RefreshAssetsGrid()
        {
            childGridInfo.SetFilterStrings();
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
        /// Reports the logins of every chosen account, whether or not the cache holds data for it.
        /// </summary>
        public override IEnumerable<string> SelectedAccounts()
        {
            return accountsList.Select(a => a.AccountLogin);
        }
    }

    /// <summary>
    /// Filled orders panel that shows trades only for the chosen accounts.
    /// </summary>
    [ControlName("OmnibusFilledOrdersPanel")]
    class OmnibusFilledOrdersPanel : global::Panels.FilledOrdersPanel
    {
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusFilledOrdersPanel(AppContext2.AppContext application) : base(application)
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
            childGridInfo.SetFilterStrings();
        }

        /// <summary>
        /// A trade whose account is not in the chosen list is dropped before the base handler sees
        /// it.
        /// </summary>
        protected override void MultiDataCache_AddNewTradeEvent(DataCache sender, Calendar.TradeRecord trade)
        {
            if (accountsList.Contains(trade.Account))
                base.MultiDataCache_AddNewTradeEvent(sender, trade);
        }
    }

    /// <summary>
    /// Order history panel restricted to the chosen accounts.
    /// </summary>
    [ControlName("OmnibusOrderBookPanel")]
    class OmnibusOrderBookPanel : global::Panels.OrderHistoryPanel
    {
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusOrderBookPanel(AppContext2.AppContext application) : base(application)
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
        /// Only history entries for chosen accounts reach the base handler.
        /// </summary>
        protected override void BaseDataCache_AddOrderHistoryEvent(DataCache sender, com.TalnoNor.Trading.cache.OrderHistory orderHistory)
        {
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
            // Assign the list before populate, because populate reads it through the filtered
            // handlers.
            this.accountsList = accountsList;
            this.populate();
        }

        public void RefreshOrderBookGrid()
        {
            childGridInfo.SetFilterStrings();
        }
    }

    /// <summary>
    /// Open orders panel restricted to the chosen accounts.
    /// </summary>
    [ControlName("OmnibusOrdersPanel")]
    class OmnibusOrdersPanel : AccountsUi.OrdersPanel
    {
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusOrdersPanel(AppContext2.AppContext application) : base(application)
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
            childGridInfo.SetFilterStrings();
        }

        /// <summary>
        /// The activeOnly flag is passed through unchanged. Only the account filter is added here.
        /// </summary>
        protected override List<Calendar.Order> GetOrdersList(bool activeOnly)
        {
            var list = new List<Calendar.Order>();
            foreach (var order in base.GetOrdersList(activeOnly))
                if (accountsList.Contains(order.GetAccount()))
                    list.Add(order);
            return list;
        }

        /// <summary>
        /// Add and remove events are filtered by the same rule. An order's add and remove are both
        /// ignored, or both handled, as long as the list does not change in between.
        /// </summary>
        protected override void BaseDataCache_AddOrderEvent(DataCache sender, Calendar.Order order)
        {
            if (accountsList.Contains(order.GetAccount()))
                base.BaseDataCache_AddOrderEvent(sender, order);
        }

        protected override void BaseDataCache_RemoveOrderEvent(DataCache sender, Calendar.Order order)
        {
            if (accountsList.Contains(order.GetAccount()))
                base.BaseDataCache_RemoveOrderEvent(sender, order);
        }
    }

    /// <summary>
    /// Positions panel restricted to the chosen accounts. It passes true to the base constructor.
    /// </summary>
    [ControlName("OmnibusPositionsPanel")]
    class OmnibusPositionsPanel : AccountsUi.PositionsPanel
    {
        private List<com.TalnoNor.Trading.cache.Account> accountsList = new List<com.TalnoNor.Trading.cache.Account>();

        public OmnibusPositionsPanel(AppContext2.AppContext application) : base(application, true)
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
            // Stores the caller's list by reference, then repopulates from it.
            this.accountsList = accountsList;
            this.populate();
        }

        public void RefreshPositionsGrid()
        {
            childGridInfo.SetFilterStrings();
        }

        /// <summary>
        /// Every position is cast to Calendar.Order to read its account. A position of any other
        /// type makes the cast throw InvalidCastException.
        /// </summary>
        protected override List<Calendar.IPosition> GetPositionList()
        {
            var list = new List<Calendar.IPosition>();
            foreach (var pos in base.GetPositionList())
                if (accountsList.Contains(((Calendar.Order)pos).GetAccount()))
                    list.Add(pos);
            return list;
        }

        /// <summary>
        /// Uses the same cast and account test as GetPositionList, so live updates match the
        /// initial fill.
        /// </summary>
        protected override void BaseDataCache_AddPositionEvent(DataCache sender, Calendar.IPosition position)
        {
            if (accountsList.Contains(((Calendar.Order)position).GetAccount()))
                base.BaseDataCache_AddPositionEvent(sender, position);
        }

        protected override void BaseDataCache_RemovePositionEvent(DataCache sender, Calendar.IPosition position)
        {
            if (accountsList.Contains(((Calendar.Order)position).GetAccount()))
                base.BaseDataCache_RemovePositionEvent(sender, position);
        }
    }
}
