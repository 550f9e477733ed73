using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using System.Linq;
using com.TalnoNor.Trading.cache;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using App.Assets;
using HotKeys;
using PanelEnums;
using QuickTables;
using Panels;
using Panels.Loading;
using RssManagement;
using AppSettings;
using Localization;
using Calendar;

namespace Panels
{
    [ControlName("AllPricePanel")]
    public class AssetsPanel : ApplicationPanel
    {
        private LoadingIndicator asyncPopulater;
        private string loadingText;
        private string lockedText;
        private string noAssetsSelectedText;
        private string moreThanOneAssetsSelectedText;
        private bool? lastTradingLocked;
        private string savedAccountName;
        private System.Drawing.Bitmap sellButtonNormal;
        private System.Drawing.Bitmap sellButtonOver;
        private System.Drawing.Bitmap sellButtonInactive;
        private BlockingCollection<Account> pendingFlushAccountsQueue;
        private System.Threading.Timer flushTimer;
        private object flushLock;
        private bool isFlushingQueue;
        private object tableUpdateLock;
        private IContainer components;

        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            set
            {
                if (toolbarAvailable)
                {
                    accountSelectorPanel.Visible = base.ShowToolBar = value;
                }

                SetUpSearchControl(null, ShowToolBar ? accountSelectorPanel : null, false);
            }
        }

        public AssetsPanel(AppContext2.AppContext application)
            : base(application)
        {
            pendingFlushAccountsQueue = new BlockingCollection<Account>();
            flushLock = new object();
            tableUpdateLock = new object();
            InitializeComponent();
            StartPosition = FormStartPosition.Manual;
            supportDoubleClick = true;
            supportRightClick = true;
            jbInit();
            UpdatePanelName();
            Localize();
            ThemeChanged();
            ResizePanel(794, 350);
            CenterOnOwner();
            flushTimer = new System.Threading.Timer(new TimerCallback(FlushAccountsQueueAsync));
            flushTimer.Change(100, 200);
            HelpTopic = "assetsPanel.helpIndex";
        }
        
        private void mnAsset_Click(object sender, EventArgs eventArgs)
        {
            SellAssetImpl(SelectionState.selectedRows[0]?.tableItem as AssetTableItem, (sender as System.Windows.Forms.ToolStripMenuItem).Tag.ToString().Replace("Exchange:", string.Empty));
        }
        
        private void digitalPanel_CellDoubleClick(QuickTable2 table, TreeRow row)
        {
            SellAssetImpl(row?.tableItem as AssetTableItem);
        }
        private void SellAssetImpl(AssetTableItem assetsItem, string sellExchange = null)
        {
            if (assetsItem == null)
            {
                return;
            }

            var generalInstruments =
                AppContext2.AppContext.CurrentUser().FunctionAccess.GetTradableInstruments().FindByName(assetsItem
                    .AssetsData.Name);

            var instrument = string.IsNullOrEmpty(sellExchange) && assetsItem.Instrument != null
                ? assetsItem.Instrument
                : generalInstruments.Where(i => i.TradingExchange == sellExchange)
                    .OrderBy(i => i.DisplayName).FirstOrDefault();

            if (instrument != null && long.TryParse(instrument.TradableId, out var id))
            {
                instrument = (AppContext2.AppContext.CurrentUser().FunctionAccess.GetTradableInstruments() as FilteredInstrumentCache).getFilteredInstrumentById(id, instrument.RouteId);
            }

            if (instrument == null)
            {
                return;
            }

            var assetDataInfo = assetsItem.AccountInfo.GetAssetDataInfoByName(assetsItem.AssetsData.Name);
            var lotSize = instrument != null ? instrument.LotSize : 1;
            PanelFactory.openOrderPanel(this, new OrderDefaults
                                            {
                                                Account = assetsItem.AccountInfo,
                                                OrderInstrument = GetOptimalRoute(instrument, assetsItem.AccountInfo),
                                                Side = 10001, TotalAmount = assetDataInfo.TotalAmountVal() / lotSize, Type = ProductType.Share
                                            });
        }

        private Instrument2 GetOptimalRoute(Instrument2 instrument, Account acc)
        {
            if(instrument == null || instrument.TradableRoutes == null || instrument.TradableRoutes.Count == 0 || instrument.RouteIsTradable)
            {
                return instrument;
            }

            if(!string.IsNullOrEmpty(instrument.TradableId) && long.TryParse(instrument.TradableId, out var id))
            {
                foreach(var item in instrument.TradableRoutes)
                {
                    var r = acc.DataCache.GetAccess().GetRoutes().SafeGetRouteById(item);
                    if(r != null && acc.allowedRoutes.Contains(r.Name))
                    {
                        return (acc.DataCache.GetAccess().GetTradableInstruments() as FilteredInstrumentCache).getFilteredInstrumentById(id, r.RouteId);
                    }
                }
            }

            return instrument;
        }

        private void accountSelector_SelectedAccountsChanged(object sender, EventArgs eventArgs)
        {
            populate();
        }

        private void digitalPanel_SelectionChanged(object sender, EventArgs eventArgs)
        {
            var rows = SelectionState.selectedRows;
            if (rows.Count != 1)
            {
                return;
            }

            var assetsItem = rows[0].tableItem as AssetTableItem;
            if (assetsItem == null)
            {
                return;
            }

            var instrDesc = assetsItem?.Instrument?.InstrumentDescription;
            if (instrDesc != null)
            {
                SymbolLinking_Out(instrDesc);
            }

            var account = assetsItem.AccountInfo;
            if (account != null)
            {
                AccountLinking_Out(account.AccountId);
            }
        }
        
        private void orderCallback(DataCache sender, TradeRecord trade)
        {
            SelectionState?.UpdateRows(true);
        }

        private void assetsCallback(DataCache sender, Asset asset)
        {
            if (SelectionState == null)
            {
                return;
            }
            
            lock (tableUpdateLock)
            {
                foreach (var row in SelectionState.allRows)
                {
                    var assetsItem = row.tableItem as AssetTableItem;
                    if (assetsItem != null && assetsItem.AssetsData == asset)
                    {
                        row.updateItem(assetsItem);
                        UpdateRow(row);
                    }
                }
            }
        }

        private void accountDataCallback(DataCache sender, Account acc)
        {
            if (accountSelector.GetSelectedAccounts(false).Contains(acc.AccountLogin))
            {
                pendingFlushAccountsQueue.TryAdd(acc);
            }

        }

        public override void UpdateTotal()
        {
            SelectionState.fixTotalsRow();
            base.UpdateTotal();
        }

        private void FlushAccountsQueueAsync(object obj)
        {
            if (!isFlushingQueue && Monitor.TryEnter(flushLock))
            {
                try
                {
                    FlushAccountsQueue();
                }
                finally
                {
                    Monitor.Exit(flushLock);
                }
            }
        }

        private void FlushAccountsQueue()
        {
            try
            {
                isFlushingQueue = true;
                while (pendingFlushAccountsQueue.TryTake(out var account))
                {
                    AccountDataCallback(account);
                }
            }
            catch
            {

            }
            finally
            {
                isFlushingQueue = false;
            }
        }

        public override void AccountLinking_In(string account, ApplicationPanel app = null)
        {
            if (accountSelector != null)
            {
                accountSelector.SelectedLogins = account;
            }
        }

        public override void preparePopup()
        {
            base.preparePopup();

            foreach (var menuItem in toolStrip.Items.OfType<ToolStripMenuItem>()
                                                       .Where(i => i.Tag != null && i.Tag.ToString().StartsWith("Exchange:")).ToList())
            {
                menuItem.Click -= mnAsset_Click;
                toolStrip.Items.Remove(menuItem);
            }
            var state = buildSelectedAssetsContextMenu();
            if (state.IsAllowed)
            {
                foreach (var sellEx in Enumerable.Reverse((SelectionState.selectedRows[0].tableItem as AssetTableItem).AssetsData.SellExchanges))
                {
                    var mnExch = new ToolStripMenuItem
                    {
                        Text = Localizer.App("panel.Assets.Menu.SellAssetOn") + " " + sellEx,
                        Tag = "Exchange:" + sellEx
                    };
                    mnExch.Click += mnAsset_Click;
                    toolStrip.Items.Insert(0, mnExch);
                }
                
            }
            else
            {
                var mnSingle = new ToolStripMenuItem
                {
                    Text = Localizer.App("panel.Assets.Menu.SellAsset"),
                    Tag = "Exchange:"
                };
                if (mnSingle != null) { MenuStateHelper.ApplyToMenuItem(mnSingle, state); };
                toolStrip.Items.Insert(0, mnSingle);
            }
        }

        public override void jbInit()
        {
            InitializeGrid();
            asyncPopulater = new LoadingIndicator(SelectionState);
            InitializeComponent_accountSelectorPanel();
            LoadSettings();
            InitializeMenu();
        }

        private void InitializeGrid()
        {
            SelectionState = new QuickTable2();
            SelectionState.initTableItem(new AssetTableItem(null, null), this);

            SelectionState.Dock = DockStyle.Fill;
            Controls.Add(SelectionState);

            SelectionState.useExpanding = true;
            SelectionState.isSortable = true;
            SelectionState.sortableColumnIndex = 0;
            SelectionState.asc = false;
            SelectionState.smallGrid = true;
            SelectionState.AllowColumnResize = false;
            SelectionState.AllowTotal = true;

            SelectionState.CellClick += digitalPanel_SelectionChanged;
            SelectionState.RowDoubleClicked += digitalPanel_CellDoubleClick;
            SelectionState.AfterButton += digitalPanel_BigButtonClick;

            SelectionState.contextMenuStrip = toolStrip;
            SelectionState.cellText = SetAmountText;

            SelectionState.tableColumns[0].DisplayIndex = 10;
            SelectionState.tableColumns[1].DisplayIndex = 20;
            SelectionState.tableColumns[2].DisplayIndex = 30;
            SelectionState.tableColumns[3].DisplayIndex = 40;
            SelectionState.tableColumns[4].DisplayIndex = 50;
            SelectionState.tableColumns[5].DisplayIndex = 60;
            SelectionState.tableColumns[6].DisplayIndex = 70;
            SelectionState.tableColumns[7].DisplayIndex = 80;
            SelectionState.tableColumns[8].DisplayIndex = 90;
            SelectionState.tableColumns[9].DisplayIndex = 100;
            SelectionState.tableColumns[10].DisplayIndex = 110;
            SelectionState.tableColumns[14].DisplayIndex = 120;
            SelectionState.tableColumns[11].DisplayIndex = 130;
            SelectionState.tableColumns[12].DisplayIndex = 140;
            SelectionState.tableColumns[13].DisplayIndex = 150;

            SelectionState.fillColumns();
            SelectionState.tableColumns[11].showOverriden = true;
            SelectionState.AfterEdit += digitalPanel_CellValueChanged;
        }

        private void digitalPanel_CellValueChanged(object sender, GridItem item, int index, object value, int comboIndex)
        {
            if (index == 14)
            {
                var data = item as AssetTableItem;
                if (data != null) data.SellExchange = value as string;
            }
        }

        private void digitalPanel_BigButtonClick(GridItem tableItem, int index)
        {
            if (index == 11 && tableItem is AssetTableItem)
            {
                if (Utils.IsTradingLocked()) { return; }
                var item = tableItem as AssetTableItem;
                SellAssetImpl(item, item.SellExchange);
            }

            SelectionState?.UpdateTotalText();
        }

        private void InitializeMenu()
        {
            BuildPopupMenu(true);
            toolStrip.Items.Insert(0, new ToolStripSeparator());
            ProcessHotkeysMenu();
        }
        
        private void InitializeComponent_accountSelectorPanel()
        {
            accountSelectorPanel = new Panel { Dock = DockStyle.Top, Size = new System.Drawing.Size(224, 26) };
            accountSelector = new UserSelector(FeatureFlags.FunctionAccess) { Dock = DockStyle.Fill };
            accountSelector.PopulateUsers(Utils.AccountListExtended, true);
            accountSelector.SelectedLogins = "All";
            accountSelector.UserChanged += accountSelector_SelectedAccountsChanged;
            accountSelector.UpdateTooltip();
            accountSelectorPanel.Controls.Add(accountSelector);
            Controls.Add(accountSelectorPanel);
            InitializeSearchControl(null, accountSelectorPanel);
        }

        private void LoadSettings()
        {
            accountSelectorPanel.Visible = toolbarAvailable = FeatureFlags != null && FeatureFlags.FunctionAccess.getAccountsData().SupportAccountSelector();
        }

        private MenuState buildSelectedAssetsContextMenu()
        {
            if (Utils.IsPasswordNotValidForCurrentAccount())
            {
                return MenuState.Denied(IsAllowedResponceReason.LockTradingByPassword.ToString());
            }
            
            if (Utils.IsTradingLocked())
            {
                return MenuState.Denied(IsAllowedResponceReason.LockTrading.ToString());
            }
            
            if (SelectionState.selectedRows.Count == 0)
            {
                return MenuState.Denied(noAssetsSelectedText);
            }
            
            if (SelectionState.selectedRows.Count > 1)
            {
                return MenuState.Denied(moreThanOneAssetsSelectedText);
            }
            
            var assetsItem = SelectionState.selectedRows[0].tableItem as AssetTableItem;
            if (assetsItem == null || String.IsNullOrEmpty(assetsItem.SellExchange))
            {
                return MenuState.Denied(lockedText);
            }
            
            return MenuState.Allowed();
        }

        public override void UpdateSettings(bool showLots)
        {
            SelectionState?.UpdateRows(false);
        }

        private void UpdateRow(bool refreshTable = false)
        {
            if (SelectionState == null)
            {
                return;
            }
            
            foreach (var row in SelectionState.allRows)
            {
                UpdateRow(row);
            }
            
            if (refreshTable)
            {
                SelectionState.fixTotalsRow();
            }
        }

        private void UpdateRow(TreeRow row)
        {
            try
            {
                if (SelectionState == null || !(row?.tableItem is AssetTableItem))
                {
                    return;
                }

                for (int i = 0; i < SelectionState.tableColumns.Count; i++)
                {
                    UpdateRow(row, i);
                }
            }
            catch
            {
            }
        }

        private void UpdateRow(TreeRow row, int columnIndex)
        {
            CellFormat newButt = null;

            switch (columnIndex)
            {
                case 11:
                    var key = string.Empty;
                    bool allowedSell = false;
                    if (Utils.IsPasswordNotValidForCurrentAccount())
                    {
                        key = "IsAllowedResponceReason.LockTradingByPassword";
                    }
                    else if (Utils.IsTradingLocked())
                    {
                        key = "IsAllowedResponceReason.LockTrading";
                    }
                    else
                    {
                        var assetsItem = row.tableItem as AssetTableItem;

                        if (assetsItem != null && string.IsNullOrEmpty(assetsItem.SellExchange))
                        {
                            key = "panel.Assets.QuickTable.Column.SellAsset.lockByExchange";
                        }
                        else
                        {
                            allowedSell = true;
                            key = "panel.Assets.QuickTable.Column.SellAsset.cellsTooltip";
                        }
                    }

                    newButt = new CellFormat
                              {
                                  width = 174,
                                  defaultImage = allowedSell ? sellButtonNormal : sellButtonInactive,
                                  hoverImage = allowedSell ? sellButtonOver : sellButtonInactive
                              };

                    row.tableItems[columnIndex].cellToolTip = Localizer.App(key);
                    break;
                case 14:
                    newButt = new CellFormat() { width = 27 };
                    var data = row.tableItem as AssetTableItem;
                    if (data != null)
                    {
                        newButt.customWideComboValues = data.AssetsData.SellExchanges;
                    }
                    break;
            }

            if (newButt == null)
            {
                return;
            }

            row.tableItems[columnIndex].showImmediately = false;
            row.tableItems[columnIndex].cellRenderer = newButt;
        }
        
        protected override void OnConnectToCore()
        {
            if (FeatureFlags != null)
            {
                FeatureFlags.FunctionAccess.getData().AddOrdersCallback(orderCallback);
                FeatureFlags.FunctionAccess.addAssetsCallback(assetsCallback);
                FeatureFlags.FunctionAccess.getAccountsData().addAccountDataCallbackEx(accountDataCallback);
            }
            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            if (FeatureFlags != null)
            {
                FeatureFlags.FunctionAccess.getData().RemoveOrdersCallback(orderCallback);
                FeatureFlags.FunctionAccess.removeAssetsCallback(assetsCallback);
                FeatureFlags.FunctionAccess.getAccountsData().removeAccountDataCallback(accountDataCallback);
            }
            base.OnDisconnectFromCore();
        }

        public override ArrayList Properties
        {
            get
            {
                var result = base.Properties;
                if (accountSelector != null)
                {
                    result.Add(new DynProperty("accountName", accountSelector.SelectedLogins, 3, "property.hidden"));
                }
                return result;
            }
        }

        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            var accountProps = DynProperty.FindProperty(properties, "accountName");
            if (accountProps != null && accountProps.Value is string)
            {
                savedAccountName = (string)accountProps.Value;
                RestoreAccountName();
            }
        }

        private void RestoreAccountName()
        {
            if (accountSelector == null)
            {
                return;
            }
            accountSelector.RefreshUsers(false);
            if (savedAccountName != null)
            {
                accountSelector.SelectedLogins = savedAccountName;
                savedAccountName = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = AutoScaleMode.Font;
            Text = "AssetsPanel";
        }

        public override string ToString()
        {
            return "ASSETS_PANEL";
        }

        public override string PanelHeader => Localizer.App("panel.assets");

        public override void destroy()
        {
            if (flushTimer != null)
            {
                flushTimer.Change(Timeout.Infinite, Timeout.Infinite);
                flushTimer.Dispose();
                flushTimer = null;
            }

            if (SelectionState != null)
            {
                SelectionState.AfterEdit -= digitalPanel_CellValueChanged;
            }

            if (asyncPopulater != null)
            {
                asyncPopulater?.Dispose();
                asyncPopulater = null;
            }

            base.destroy();

            accountSelector.UserChanged -= accountSelector_SelectedAccountsChanged;
        }

        public override void ReInitialize()
        {
            base.ReInitialize();
            LoadSettings();
            RestoreAccountName();
            UpdateRow(true);
        }

        public override string GetLinkingAccount()
        {
            return getAccount()?.ToString();
        }

        public override Account getAccount()
        {
            if (SelectionState == null)
            {
                return null;
            }

            var selectedRows = SelectionState.selectedRows;
            if (selectedRows.Count == 0)
            {
                return null;
            }

            return (selectedRows[0].tableItem as AssetTableItem)?.AccountInfo;
        }

        public override Instrument2 getInstrument()
        {
            if (SelectionState == null)
            {
                return null;
            }

            var selectedRows = SelectionState.selectedRows;
            if (selectedRows.Count == 0)
            {
                return null;
            }

            return (selectedRows[0].tableItem as AssetTableItem)?.Instrument;
        }
        
        private bool verifyHandler()
        {
            if (connectionMode != PanelState.Single)
            {
                return false;
            }

            if (!AppContext2.AppContext.CurrentUser().FunctionAccess.IsConnected())
            {
                return false;
            }

            return true;
        }

        private void AccountDataCallback(Account account)
        {
            if (!verifyHandler())
            {
                return;
            }
            try
            {
                AddOrUpdateRows(account);
            }
            catch (Exception ex)
            {
                Utils.Log("AssetPanel", $"UpdateAccountAssetInfo::{ex.Message}", EventSourceCode.Error);
            }
        }

        protected virtual void AddOrUpdateRows(Account account)
        {
            if(account == null)
            {
                return;
            }

            var aset = new List<Asset>();
            if (account.AssetSharesNames != null)
            {
                foreach (var assetName in account.AssetSharesNames)
                {
                    var asset = AppContext2.AppContext.CurrentUser().FunctionAccess.DCache.GetAssetByName(assetName);
                    if (asset != null)
                    {
                        aset.Add(asset);
                    }
                }
            }

            lock (tableUpdateLock)
            {
                for (int i = 0; i < SelectionState.allRows.Count; i++)
                {
                    var assetsItem = SelectionState.allRows[i].tableItem as AssetTableItem;
                    if (assetsItem != null && assetsItem.AccountInfo == account && !aset.Contains(assetsItem.AssetsData))
                    {
                        SelectionState.deleteRowById(assetsItem.ItemId);
                    }
                }
            }

            foreach (var asset in aset)
            {
                var assetInfo = account.GetAssetDataInfoByName(asset.Name);
                if (assetInfo != null)
                {
                    lock (tableUpdateLock)
                    {
                        var found = false;
                        for (int i = 0; i < SelectionState.allRows.Count; i++)
                        {
                            var assetsItem = SelectionState.allRows[i].tableItem as AssetTableItem;
                            if (assetsItem != null && assetsItem.AccountInfo == account && assetsItem.AssetsData == asset)
                            {
                                assetsItem.RefreshAssetInfo();
                                assetsItem.fireUpdate();
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            var row = SelectionState.putTableItem(new AssetTableItem(account, asset));
                            UpdateRow(row);
                        }
                    }
                }
            }
        }
        
        public override void populate()
        {
            base.populate();

            if (!verifyHandler())
            {
                return;
            }

            AppContext2.AppContext.CurrentUser().FunctionAccess.getData().executeOperationWhenInitialized(ShowLoadingOverlay, HideLoadingOverlay);

            SelectionState.isLoadingData = true;
            var lyms = SelectedAccounts();
            if (lyms == null)
            {
                return;
            }
            var accountsList = new List<Account>();
            foreach (var lym in lyms)
            {
                var accountByLym = AppContext2.AppContext.CurrentUser().FunctionAccess.getAccountsData().FindAccountByLyM(lym);
                if (accountByLym != null)
                {
                    accountsList.Add(accountByLym);
                }
            }
            
            Task.Factory.StartNew(() =>
            {
                asyncPopulater.PopulateWithText(() => loadingText);

                lock (flushLock)
                {
                    accountsList.ForEach(x =>
                    {
                        pendingFlushAccountsQueue.TryAdd(x);
                    });
                    SelectionState.prepareItemsToSetValue();
                    FlushAccountsQueue();
                }

                asyncPopulater.FinishPopulate();
            });
        }

        public virtual IEnumerable<string> SelectedAccounts()
        {
            return accountSelector?.GetSelectedAccounts(false);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            sellButtonNormal =
                ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.13x13_order_add.png", false);
            sellButtonOver =
                ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.13x13_order_add_hover.png", false);
            sellButtonInactive =
                ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.13x13_order_add_not_active.png", false);

            if (asyncPopulater != null)
            {
                asyncPopulater.ThemeChanged();
            }

            UpdateRow(false);
        }

        public override void Localize()
        {
            base.Localize();
            lockedText = Localizer.App("panel.Assets.QuickTable.Column.SellAsset.lockByExchange");
            loadingText = Localizer.App("panel.Assets.LoadingAssets");
            noAssetsSelectedText = Localizer.App("IsAllowedResponceReason.NoAssetsSelected");
            moreThanOneAssetsSelectedText = Localizer.App("IsAllowedResponceReason.MoreThanOneAssetIsSelected");

            UpdateRow(false);
        }

        public override void RecalculateTotal()
        {
            base.RecalculateTotal();
            if (Utils.IsTradingLocked() != lastTradingLocked)
            {
                UpdateRow(true);
            }
            lastTradingLocked = Utils.IsTradingLocked();
        }

        private UserSelector accountSelector; private Panel accountSelectorPanel;
    }
}
