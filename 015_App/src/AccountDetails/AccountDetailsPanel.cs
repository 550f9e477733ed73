/*
 * Shows the balances, margin, risk limits and other figures of one or more trading accounts as a
 * grouped two-column grid, and keeps that view in step with the account cache, an account
 * selector, an asset selector and cross-panel account linking. The grid rows are built by the
 * static Build methods, and values come through callbacks that the data provider calls. Those
 * callbacks read a list of AccountTableRow objects, which LoadAssetItems, populate or the selector
 * handler store in DataProvider.DataSource. With one row, the grid shows that account's visible
 * columns plus its server-sent extra fields. With several rows, it shows summed or ratio totals.
 * Changing the selected account or asset rebuilds the rows and then calls PopulateTable.
 */
using AccountDetails2;
using App.ModifyOrders;
using App.Toolbar;
using BasketPanel;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.util;
using CoreEvents;
using Globals;
using Grid;
using Login;
using OptionBasketUi;
using Orders2;
using PanelNameAttribute;
using Panels;
using Session;
using TradeSelectors;
using UiUtils;
using Workspaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AccountDetails
{
    [Localization("AccountDetailsPanel")]
    public partial class AccountDetailsPanel : VerticalDataPanel
    {
        /// <summary>
        /// Raised last in OnUserSelectorChanged, after the rows, the asset selector, the outgoing
        /// link and the phone-dealer accounts have been updated, so handlers see the new state.
        /// </summary>
        public event VoidEventHandler SelectedUserChanged;

        /// <summary>
        /// Keeps the toolbar strip's visibility equal to the base flag. UpdateAssetSelector sets
        /// this property to show or hide the asset combo box area.
        /// </summary>
        public override bool ShowToolBar
        {
            set
            {
                toolbarPanel.Visible = base.ShowToolBar = value;
            }
        }

        /// <summary>
        /// Evaluated fresh on every read from the current user's permissions.
        /// InitializeDataProvider and ReInitialize cache the result in externalRiskAllowed, so a
        /// change in permission can be noticed and the grid items rebuilt.
        /// </summary>
        private bool IsExternalRiskAllowed
        {
            get
            {
                User user = Session.AppContext.Instance().FeatureFlags.DCache.GetUserManager().CurrentUser();
                return Session.AppContext.Instance().FeatureFlags.IsFunctionAllowed("FUNCTION_EXT_RISK", user);
            }
        }

        /// <summary>
        /// Static, so every instance of this panel shares one linking state.
        /// OnLinkButtonCheckedChanged writes it, and populate and jbInit copy it back into each
        /// panel's link button.
        /// </summary>
        public static bool IsLinkingEnabled { get; internal set; }

        /// <summary>
        /// Read once by populate when no saved selection is pending. There it is tried first as an
        /// account id and then used as a login, and it is reset to null after a selection is made.
        /// </summary>
        public static string PendingAccountLogin { get; internal set; } = null;

        /// <summary>
        /// Setting Checked from code raises the button's CheckedChanged event, which runs the
        /// linking logic in OnLinkButtonCheckedChanged just as a click would.
        /// </summary>
        public bool LinkButtonChecked
        {
            get
            {
                return linkButton.Checked;
            }
            set
            {
                linkButton.Checked = value;
            }
        }

        /// <summary>
        /// Finds the grid rows for three requested keys in one pass over PanelGrid.RowItems. At the
        /// same time it records the first three rows that LocalizationManager does not hide, for
        /// use as fallbacks. A requested row that is missing or hidden is replaced by the fallback
        /// in its position, or by an earlier fallback when there are fewer visible rows. For
        /// example, with rows A (hidden), B, C and D and a left key that matches A, the result is B
        /// on the left. Because of the else-if chain, when two requested keys are equal only the
        /// left slot matches, and the center falls back.
        /// </summary>
        public (VerticalPanelRow leftItem, VerticalPanelRow centerItem, VerticalPanelRow rightItem) FindBalanceItemsByKey(string leftItemKey, string centerItemKey, string rightItemKey)
        {
            VerticalPanelRow firstItem = null;
            VerticalPanelRow secondItem = null;
            VerticalPanelRow thirdItem = null;
            VerticalPanelRow leftItem = null;
            VerticalPanelRow centerItem = null;
            VerticalPanelRow rightItem = null;
            for (int i = 0; i < PanelGrid.RowItems.Count; i++)
            {
                // Rows whose DataItem is not a VerticalPanelRow, such as group header rows, are
                // skipped for both fallback tracking and key matching.
                VerticalPanelRow item = PanelGrid.RowItems[i].DataItem as VerticalPanelRow;
                if (item != null)
                {
                    bool hidden = LocalizationManager.IsHidden(item.Key);
                    // Each visible row fills at most one fallback slot, in grid order, so
                    // firstItem, secondItem and thirdItem are distinct rows.
                    if (firstItem == null && !hidden)
                    {
                        firstItem = item;
                    }
                    else if (secondItem == null && !hidden)
                    {
                        secondItem = item;
                    }
                    else if (thirdItem == null && !hidden)
                    {
                        thirdItem = item;
                    }
                    // Key matching ignores whether the row is hidden. A hidden match is replaced
                    // only after the loop.
                    if (item.Key.Equals(leftItemKey))
                    {
                        leftItem = item;
                    }
                    else if (item.Key.Equals(centerItemKey))
                    {
                        centerItem = item;
                    }
                    else if (item.Key.Equals(rightItemKey))
                    {
                        rightItem = item;
                    }
                }
                // The loop stops early once the left, center and right rows are all found.
                if (leftItem != null && centerItem != null && rightItem != null)
                {
                    break;
                }
            }
            // If the loop broke early, the fallbacks may cover fewer than three rows. In that case
            // a hidden match can fall back to an earlier fallback or even to null.
            if (leftItem == null || LocalizationManager.IsHidden(leftItem.Key))
            {
                leftItem = firstItem;
            }
            if (centerItem == null || LocalizationManager.IsHidden(centerItem.Key))
            {
                centerItem = (secondItem ?? firstItem);
            }
            if (rightItem == null || LocalizationManager.IsHidden(rightItem.Key))
            {
                rightItem = (thirdItem ?? secondItem ?? firstItem);
            }
            return (leftItem: leftItem, centerItem: centerItem, rightItem: rightItem);
        }

        /// <summary>
        /// Set as the data provider's GetValueCallback. It reads the value for a grid key from this
        /// panel's DataProvider and Settings in formatted form and returns it as text.
        /// </summary>
        public string GetFormattedValue(string key, VerticalPanelDataProvider2 provider = null, SessionSettings settings = null)
        {
            return GetItemValue(key, DataProvider, Settings, true).ToString();
        }

        /// <summary>
        /// Returns the same value as GetFormattedValue without formatting: a boxed number for
        /// column indexes and buying-power items, or an additional info item's Value.
        /// </summary>
        public object GetRawValue(string key)
        {
            return GetItemValue(key, DataProvider, Settings, false);
        }

        /// <summary>
        /// Maps a column header key to the localization key of its grid group. The group key text
        /// also sets group order, through its numeric part. Any key not listed, including header
        /// keys of server-sent fields, lands in the Info group. BuildDataProviderItems drops that
        /// group from the fixed columns. The sett argument is not read.
        /// </summary>
        public static string GetGroupForHeader(string headerKey, SessionSettings sett)
        {
            switch (headerKey)
            {
                case "panel.accounts.Balance":
                case "panel.accounts.CurBalance":
                case "panel.accounts.Collateral":
                case "panel.accounts.BalancePlusAllRisks":
                case "panel.accounts.WithdrawalAvailable":
                case "panel.accounts.AccountValue":
                case "panel.accounts.InterestRate":
                case "panel.accounts.CreditValue":
                case "panel.accounts.OpenBalance":
                case "panel.accounts.CashBalance":
                case "panel.accounts.StocksValue":
                case "panel.accounts.OptionValue":
                case "panel.accounts.BuyingPower":
                case "panel.accounts.AvailableMargin":
                case "panel.accounts.StocksLiquidity":
                case "panel.accounts.LockedBalance":
                case "panel.accounts.UnsettledCash":
                case "panel.accounts.IncomingFunds":
                case "panel.accounts.GivenLeverage":
                case "panel.accounts.AvailableCash":
                case "panel.accounts.Estimate value":
                    return "property.panel.accountDetails.Groups.1.General";
                case "panel.accounts.MarginAvailableReal":
                case "panel.accounts.BlockedForStocksNew":
                case "panel.accounts.MarginBeforeWarning":
                case "panel.accounts.WaivedMargin":
                case "panel.accounts.StopOutValue":
                case "panel.accounts.LiveLeverage":
                case "panel.accounts.MaintMargin":
                case "panel.accounts.BlockedByOrders":
                case "panel.accounts.StocksOrdersReq":
                case "panel.accounts.MarginForOthers":
                case "panel.accounts.MarginUsedNew":
                case "panel.accounts.MarginWarning":
                case "panel.accounts.MarginStopOut":
                case "panel.accounts.MarginSurplus":
                case "panel.accounts.WarnMarginReq":
                case "panel.accounts.stopOutPercent":
                case "panel.accounts.WarnMarginReq%":
                case "panel.accounts.FundsUsed":
                case "panel.accounts.CurMargin":
                case "panel.accounts.MinMargin":
                case "panel.accounts.FundsUsedPercent":
                case "panel.accounts.MarginDeficiency":
                case "panel.accounts.BlockedForStocks":
                case "panel.accounts.OptionPremiumReq":
                case "panel.accounts.Leverage":
                case "panel.accounts.marginWarnPercent":
                case "panel.accounts.MarginRequirement":
                case "panel.accounts.InitialMarginWithoutWaived":
                    return "property.panel.accountDetails.Groups.2.Margin";
                case "panel.accounts.TotalPositionsValue":
                case "panel.accounts.FundCapitalGain":
                case "panel.accounts.BlockedByPamm":
                case "panel.accounts.ProfitNet":
                case "panel.accounts.Positions":
                case "panel.accounts.CurrentFundCapital":
                case "panel.accounts.Profit":
                case "panel.accounts.Orders":
                    return "property.panel.accountDetails.Groups.3.AccountActivity";
                case "panel.accounts.TodaySwaps":
                case "panel.accounts.BeginBalance":
                case "panel.accounts.TodayRebates":
                case "panel.accounts.TodayVolume":
                case "panel.accounts.TodayTrades":
                case "panel.accounts.TodayTurnover":
                case "panel.accounts.TodayFees":
                case "panel.accounts.GrossPNL":
                    return "property.panel.accountDetails.Groups.4.TodayResults";
                case "panel.accounts.MaximumLot":
                case "panel.accounts.AllowTradingPrePost":
                case "panel.accounts.UnrealizedLossLimit":
                case "panel.accounts.MaxPositions":
                case "panel.accounts.MaxOrdersPerDay":
                case "panel.accounts.MaxOrderCapital":
                case "panel.accounts.CurrentStatus":
                case "panel.accounts.UnrealizedLoss":
                case "panel.accounts.MaxDailyProfit":
                case "panel.accounts.MaxOrderAmount":
                case "panel.accounts.MaxPendingOrders":
                case "panel.accounts.MaxWeekLostLimit":
                case "panel.accounts.CurrentDailyLoss":
                case "panel.accounts.MaxDrawdownLevel":
                case "panel.accounts.MaxDailyLossLimit":
                case "panel.accounts.CurrentWeeklyLoss":
                case "panel.accounts.LossLimitPerTrade":
                case "panel.accounts.DayTraderPatternProtection":
                case "panel.accounts.AvailableDayTrades":
                case "panel.accounts.MaxPendingOrdersValue":
                case "panel.accounts.AllowOvernightTrading":
                case "panel.accounts.TrailingDrawdownLevel":
                case "panel.accounts.MaxPositionQtyPerSymbol":
                case "panel.accounts.TotalMaxPositionsQty":
                case "panel.accounts.MaxRelativeDrawDownLevel":
                case "panel.accounts.EODTrailingDrawdownLevel":
                case "panel.accounts.MaxRelativeDailyLossLimit":
                    return "property.panel.accountDetails.Groups.5.RiskManagement";
                case "panel.accounts.Spreads":
                case "panel.accounts.Murkups":
                case "panel.accounts.Commissions":
                case "panel.accounts.InsertOnBalance":
                case "panel.accounts.MarginAndRisks":
                case "panel.accounts.MarketDataCharging":
                case "panel.accounts.Swap":
                    // The Plans group key has no "property." prefix, unlike the other groups here.
                    return "panel.accountDetails.Groups.55.Plans";
                default:
                    return "property.panel.accountDetails.Groups.6.Info";
            }
        }

        /// <summary>
        /// A group sent with the asset balance's additional info for this key takes precedence over
        /// the fixed table. Otherwise the fixed header-key table decides the group.
        /// </summary>
        public static string GetGroupForHeader(AccountTableRow assetBalanceItem, string headerKey)
        {
            if (assetBalanceItem != null && assetBalanceItem.AssetBalance.AssetAdditionalInfo != null && assetBalanceItem.AssetBalance.AssetAdditionalInfo.ContainsKey(headerKey))
            {
                return assetBalanceItem.AssetBalance.AssetAdditionalInfo[headerKey].GroupInfo;
            }
            return AccountDetailsPanel.GetGroupForHeader(headerKey, null);
        }

        /// <summary>
        /// Maps a fixed column index to the weight that grid items are sorted by in ascending
        /// order. Columns 8, 18, 22 and 47 share one weight. Any index not listed gets 1000, which
        /// places it after every listed column. Buying-power items in BuildAccountItems reuse the
        /// weight of column 20.
        /// </summary>
        public static int GetSortIndex(int columnIndex)
        {
            switch (columnIndex)
            {
                case 0:
                    return 755;
                case 1:
                    return 730;
                case 2:
                    return 6;
                case 3:
                    return 41;
                case 4:
                    return 320;
                case 5:
                    return 315;
                case 6:
                    return 11;
                case 7:
                    return 740;
                case 8:
                case 18:
                case 22:
                case 47:
                    return 785;
                case 9:
                    return 750;
                case 10:
                    return 330;
                case 11:
                    return 325;
                case 12:
                    return 260;
                case 13:
                    return 265;
                case 14:
                    return 220;
                case 15:
                    return 225;
                case 16:
                    return 230;
                case 17:
                    return 240;
                case 19:
                    return 284;
                case 20:
                    return 31;
                case 21:
                    return 245;
                case 23:
                    return 250;
                case 24:
                    return 51;
                case 25:
                    return 710;
                case 26:
                    return 715;
                case 27:
                    return 705;
                case 28:
                    return 725;
                case 29:
                    return 405;
                case 30:
                    return 415;
                case 31:
                    return 410;
                case 32:
                    return 420;
                case 33:
                    return 425;
                case 34:
                    return 71;
                case 35:
                    return 21;
                case 36:
                    return 46;
                case 37:
                    return 335;
                case 38:
                    return 720;
                case 39:
                    return 305;
                case 40:
                    return 310;
                case 41:
                    return 760;
                case 42:
                    return 215;
                case 43:
                    return 16;
                case 44:
                    return 255;
                case 45:
                    return 270;
                case 46:
                    return 275;
                case 48:
                    return 505;
                case 49:
                    return 510;
                case 50:
                    return 515;
                case 52:
                    return 525;
                case 53:
                    return 530;
                case 54:
                    return 535;
                case 55:
                    return 540;
                case 56:
                    return 545;
                case 57:
                    return 550;
                case 58:
                    return 235;
                case 59:
                    return 205;
                case 60:
                    return 210;
                case 61:
                    return 26;
                case 62:
                    return 555;
                case 63:
                    return 745;
                case 64:
                    return 765;
                case 65:
                    return 770;
                case 66:
                    return 61;
                case 67:
                    return 735;
                case 68:
                    return 430;
                case 69:
                    return 775;
                case 70:
                    return 56;
                case 71:
                    return 435;
                case 72:
                    return 280;
                case 73:
                    return 281;
                case 74:
                    return 282;
                case 75:
                    return 605;
                case 76:
                    return 610;
                case 77:
                    return 615;
                case 78:
                    return 620;
                case 79:
                    return 625;
                case 80:
                    return 630;
                case 81:
                    return 635;
                case 84:
                    return 47;
                case 85:
                    return 560;
                case 86:
                    return 519;
                case 87:
                    return 520;
                case 88:
                    return 517;
                case 89:
                    return 516;
                case 90:
                    return 518;
                case 91:
                    return 283;
                case 92:
                    return 76;
                case 93:
                    return 81;
                case 97:
                    return 565;
                case 98:
                    return 570;
                case 99:
                    return 575;
                case 100:
                    return 780;
                case 102:
                    return 285;
                case 103:
                    return 580;
                case 104:
                    return 86;
                case 105:
                    return 286;
                case 107:
                    return 287;
                case 108:
                    return 288;
                case 109:
                    return 289;
                case 110:
                    return 221;
                case 114:
                    return 585;
                case 115:
                    return 590;
                case 116:
                    return 291;
                case 120:
                    return 582;
                case 121:
                    return 290;
                case 123:
                    return 48;
                case 124:
                    return 564;
                case 127:
                    return 591;
            }
            return 1000;
        }

        /// <summary>
        /// Gives -1 when there is no row or the key is neither a fixed column header nor an
        /// additional info key. A fixed column is resolved through IndexOfHeaderKey first, so a
        /// server item with the same key as a fixed header never supplies its own SortIndex.
        /// </summary>
        public static int GetSortIndex(AccountTableRow assetBalanceItem, string headerKey)
        {
            if (assetBalanceItem == null)
            {
                return -1;
            }
            int columnIndex = assetBalanceItem.IndexOfHeaderKey(headerKey);
            if (columnIndex != -1)
            {
                return AccountDetailsPanel.GetSortIndex(columnIndex);
            }
            AccountAdditionalInfoItem accountAdditionalInfoItem;
            if (assetBalanceItem.AssetBalance?.AssetAdditionalInfo != null && assetBalanceItem.AssetBalance.AssetAdditionalInfo.TryGetValue(headerKey, out accountAdditionalInfoItem))
            {
                return accountAdditionalInfoItem.SortIndex;
            }
            return -1;
        }

        /// <summary>
        /// Decides which fixed columns are visible by default when a column appears for the first
        /// time. BuildDataProviderItems uses it only when there is no earlier item to copy
        /// visibility from. A non-numeric key makes Convert.ToInt32 throw, and the catch turns that
        /// into false. A null string converts to 0 and so counts as visible.
        /// </summary>
        public static bool IsDefaultVisibleColumn(string key)
        {
            try
            {
                switch (Convert.ToInt32(key))
                {
                    case 0:
                    case 1:
                    case 2:
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 15:
                    case 20:
                    case 24:
                    case 29:
                    case 30:
                    case 31:
                    case 32:
                    case 35:
                    case 42:
                    case 44:
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                    case 58:
                    case 62:
                    case 63:
                    case 71:
                    case 85:
                    case 97:
                    case 98:
                    case 99:
                    case 100:
                    case 124:
                        return true;
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Fills the data provider with one AccountTableRow per account, each built on that
        /// account's default asset balance. If the selection is the all-accounts lookup entry,
        /// every cached account is used. An explicit selection uses each selected account. A null
        /// or empty selection uses only the first cached account. Accounts without a default
        /// balance, and rows whose Account ends up null, are left out. DataSource is replaced even
        /// when the list is empty. currentGroupAcc is always set to null.
        /// </summary>
        public static void LoadAssetItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, ITerminalCache multiCache, List<Account> selectedAccs, out AccountGroup currentGroupAcc)
        {
            currentGroupAcc = null;
            List<AccountTableRow> rows = new List<AccountTableRow>();
            if (selectedAccs != null && selectedAccs.Count > 0)
            {
                if (Account.IsAllLookupAccount(selectedAccs))
                {
                    List<Account> allAccounts = multiCache.GetAccountCache().GetAllAccounts();
                    for (int i = 0; i < allAccounts.Count; i++)
                    {
                        Account account = allAccounts[i];
                        if (account != null && account != null && account.assetBalanceDefault != null)
                        {
                            AccountTableRow row = new AccountTableRow(account, sett, account.assetBalanceDefault, account.assetBalanceDefault.Asset);
                            if (row != null && row.Account != null)
                            {
                                rows.Add(row);
                            }
                        }
                    }
                }
                else
                {
                    foreach (Account selectedAccount in selectedAccs)
                    {
                        if (selectedAccount.assetBalanceDefault != null)
                        {
                            AccountTableRow row = new AccountTableRow(selectedAccount, sett, selectedAccount.assetBalanceDefault, selectedAccount.assetBalanceDefault.Asset);
                            if (row.Account != null)
                            {
                                rows.Add(row);
                            }
                        }
                    }
                }
            }
            else
            {
                List<Account> allAccounts = multiCache.GetAccountCache().GetAllAccounts();
                if (allAccounts != null && allAccounts.Count > 0 && allAccounts[0] != null && allAccounts[0] != null)
                {
                    Account firstAccount = allAccounts[0];
                    if (firstAccount != null && firstAccount.assetBalanceDefault != null)
                    {
                        AccountTableRow row = new AccountTableRow(firstAccount, sett, firstAccount.assetBalanceDefault, firstAccount.assetBalanceDefault.Asset);
                        if (row != null && row.Account != null)
                        {
                            rows.Add(row);
                        }
                    }
                }
            }
            VerticalPanelDataProvider.DataSource = rows;
        }

        /// <summary>
        /// Wired to both account-added and account-changed events. It reinitializes only while no
        /// selector exists and the cache now holds several accounts, which makes ReInitialize
        /// create the user selector. Once a selector exists, later account events are ignored here.
        /// A null account is ignored.
        /// </summary>
        private void OnAccountChanged(IDataCache sender, Account acc)
        {
            if (acc == null)
            {
                return;
            }
            if (Session.AppContext.Instance().FeatureFlags.GetAccountCache().HasMultipleAccounts() && userSelector == null)
            {
                this.ReInitialize();
            }
        }

        /// <summary>
        /// Selects the account whose name or id the cache resolves from accItem, but only if the
        /// selector's lookup list holds it. Otherwise it falls back to the first entry in that
        /// list. Nothing happens when there is no selector, when accItem is null, or when the list
        /// is empty.
        /// </summary>
        public void SelectAccount(string accItem)
        {
            if (accItem != null && this.userSelector != null)
            {
                Account account = Session.AppContext.Instance().FeatureFlags.GetAccountCache().FindAccount(accItem);
                if (account != null && this.userSelector.LookupControl.Items.Contains(account))
                {
                    this.userSelector.SelectedAccounts = account.ToList();
                    return;
                }
                if (this.userSelector.LookupControl.Items.Count > 0)
                {
                    this.userSelector.SelectedAccounts = ((Account)this.userSelector.LookupControl.Items[0]).ToList();
                }
            }
        }

        /// <summary>
        /// Builds one row per member of currentGroupAcc whose account has a default asset balance
        /// and stores them as the provider's data. The accGroup and account arguments are not read.
        /// Unlike LoadAssetItems, it adds rows without checking row.Account.
        /// </summary>
        public static void LoadGroupAssetItems(AccountGroup accGroup, string account, AccountGroup currentGroupAcc, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            List<AccountTableRow> rows = new List<AccountTableRow>();
            foreach (AccountGroupMember member in currentGroupAcc.GetMembers())
            {
                if (member.GetAccount() != null && member.GetAccount().assetBalanceDefault != null)
                {
                    AccountTableRow row = new AccountTableRow(member.GetAccount(), sett, member.GetAccount().assetBalanceDefault, member.GetAccount().assetBalanceDefault.Asset);
                    rows.Add(row);
                }
            }
            VerticalPanelDataProvider.DataSource = rows;
        }

        /// <summary>
        /// Order matters here. SetCurrentAccount moves the external-risk subscription and, with
        /// linking on, sets the cache's active account before the rows are rebuilt.
        /// UpdateAssetSelector then redraws the table. After that, the selection is pushed to
        /// linked panels, but only for user-initiated changes, because a silent change came from
        /// outside.
        /// </summary>
        private void OnUserSelectorChanged(object sender, EventArgs e)
        {
            this.SetCurrentAccount(this.GetAccount());
            AccountDetailsPanel.LoadAssetItems(this.DataProvider, this.Settings, Session.AppContext.Instance().FeatureFlags, this.userSelector.SelectedAccounts, out this.currentGroupAccount);
            this.UpdateAssetSelector();
            if (!this.userSelector.IsSilentChange && AccountDetailsPanel.IsLinkingEnabled)
            {
                this.AccountLinking_Out(this.userSelector.SelectedAccounts);
            }
            if (this.phoneDealerPanel != null && this.phoneDealerPanel.IsActive)
            {
                this.phoneDealerPanel.Accounts = this.userSelector.SelectedAccounts;
            }
            if (this.SelectedUserChanged != null)
            {
                this.SelectedUserChanged();
            }
        }

        /// <summary>
        /// Rebuilds the panel when the risk update concerns the asset on display, or when no asset
        /// is set yet. Updates for other assets of the same account are ignored.
        /// </summary>
        private void OnAssetExternalRisksUpdated(Asset asset)
        {
            if (this.CurrentAsset == null || this.CurrentAsset == asset)
            {
                this.ReInitialize();
            }
        }

        /// <summary>
        /// Shows the asset combo box only when exactly one row is on display and its account holds
        /// more than one asset balance. In that case the box is filled with those assets in name
        /// order, and the cache's default asset, or the first name, is preselected.
        /// suppressAssetChange stays true while the box is refilled so that OnAssetSelected does
        /// not fire CurrentAsset changes halfway through. The finally block clears the flag and
        /// redraws the table even when an error was logged.
        /// </summary>
        private void UpdateAssetSelector()
        {
            try
            {
                this.suppressAssetChange = true;
                this.hasMultipleAssets = false;
                // Any other kind of DataSource, such as null, counts as a single-asset view.
                if (this.DataProvider.DataSource is List<AccountTableRow>)
                {
                    List<AccountTableRow> rows = (List<AccountTableRow>)this.DataProvider.DataSource;
                    if (rows.Count == 1)
                    {
                        if (rows[0].Account.assetBalances.Count > 1)
                        {
                            this.hasMultipleAssets = true;
                        }
                        else
                        {
                            this.hasMultipleAssets = false;
                        }
                    }
                    else
                    {
                        this.hasMultipleAssets = false;
                    }
                }
                else
                {
                    this.hasMultipleAssets = false;
                }
                string assetName = "";
                if (this.hasMultipleAssets)
                {
                    this.ShowToolBar = this.assetComboBox.Visible = true;
                    this.assetComboBox.Items.Clear();
                    List<AssetBalance> balances = new List<AssetBalance>(((List<AccountTableRow>)this.DataProvider.DataSource)[0].Account.GetAssetBalances());
                    balances.Sort(new Comparison<AssetBalance>((valueCurrent, valueNext) => valueCurrent.Asset.Name.CompareTo(valueNext.Asset.Name)));
                    foreach (AssetBalance assetBalance in balances)
                    {
                        this.assetComboBox.Items.Add(new Utils.ComboItem(assetBalance.Asset.Name, assetBalance.Asset.Name));
                    }
                    // The default asset name is taken from the cache whenever the cache exists,
                    // even if this account has no balance in it. In that case the CurrentAsset
                    // setter keeps each row's own balance.
                    assetName = ((Session.AppContext.Instance().FeatureFlags != null && Session.AppContext.Instance().FeatureFlags.DCache != null) ? Session.AppContext.Instance().FeatureFlags.DCache.DefaultAssetName : balances[0].Asset.Name);
                }
                else
                {
                    this.ShowToolBar = this.assetComboBox.Visible = false;
                }
                // For a single-asset view the name is left unset. If the lookup gives no asset,
                // the CurrentAsset setter falls back to the first row's asset. Because the setter
                // also redraws the table, the table is populated twice on this path.
                this.CurrentAsset = Session.AppContext.Instance().FeatureFlags.DCache.GetAsset(assetName);
                // With a user selector the combo box sits at x = 3 instead of x = 0 within the
                // toolbar. Either way, SendToBack lets the top-docked toolbar claim its edge
                // before the grid fills the rest.
                if (this.hasMultipleAssets || this.userSelector != null)
                {
                    this.toolbarPanel.Visible = this.ShowToolBar;
                    this.LayoutChanged = true;
                    this.toolbarPanel.SendToBack();
                    if (this.userSelector != null)
                    {
                        this.assetComboBox.Location = new Point(3, 5);
                    }
                    else
                    {
                        this.assetComboBox.Location = new Point(0, 5);
                    }
                }
                else
                {
                    this.LayoutChanged = true;
                    this.toolbarPanel.SendToBack();
                }
            }
            catch (Exception ex)
            {
                Utils.LogError(ex);
            }
            finally
            {
                this.suppressAssetChange = false;
                this.PopulateTable();
            }
        }

        /// <summary>
        /// The get accessor reports the asset of the first row's balance, or null when there are no
        /// rows. The set accessor switches every Forex account row to its balance in the given
        /// asset, or to the first row's asset when value is null. Rows of other account types keep
        /// their balance. It then selects the matching combo entry with suppressAssetChange raised,
        /// so no recursive set occurs, and redraws the table. If the asset is not in the combo box,
        /// the first entry is selected instead.
        /// </summary>
        public Asset CurrentAsset
        {
            get
            {
                List<AccountTableRow> rows = this.DataProvider.DataSource as List<AccountTableRow>;
                if (rows != null && rows.Count > 0)
                {
                    return rows[0].AssetBalance.Asset;
                }
                return null;
            }
            set
            {
                Asset asset = value;
                List<AccountTableRow> rows = this.DataProvider.DataSource as List<AccountTableRow>;
                if (rows != null && rows.Count > 0)
                {
                    if (asset == null)
                    {
                        asset = rows[0].AssetBalance.Asset;
                    }
                    foreach (AccountTableRow row in rows)
                    {
                        if (row.Account.AccountType == AccountType.Forex)
                        {
                            // An account without a balance in that asset keeps its own balance.
                            AssetBalance assetBalance = (asset != null && row.Account.AccountType == AccountType.Forex) ? row.Account.GetAssetBalanceByName(asset.Name) ?? row.AssetBalance : row.AssetBalance;
                            row.AssetBalance = assetBalance;
                            row.Asset = assetBalance.Asset;
                        }
                    }
                }
                // The setter turns suppressAssetChange off again when it finishes. When called
                // from UpdateAssetSelector, the flag is therefore already false before that
                // method's finally block runs.
                if (this.assetComboBox != null && this.assetComboBox.Items.Count > 0)
                {
                    this.suppressAssetChange = true;
                    string lang = (asset != null) ? asset.Name : null;
                    ControlUtils.SelectComboItem(this.assetComboBox, lang);
                    if (this.assetComboBox.SelectedIndex == -1)
                    {
                        this.assetComboBox.SelectedIndex = 0;
                        lang = ((Utils.ComboItem)this.assetComboBox.SelectedItem).value.ToString();
                    }
                    this.suppressAssetChange = false;
                }
                this.PopulateTable();
            }
        }

        /// <summary>
        /// Moves the UpdateAssetExternalRisks subscription from the old account to the new one, so
        /// only the shown account can trigger OnAssetExternalRisksUpdated. destroy passes null to
        /// drop the subscription. With linking on, the cache's active account is also set, even to
        /// null.
        /// </summary>
        private void SetCurrentAccount(Account account)
        {
            if (this.currentAccount != null)
            {
                this.currentAccount.UpdateAssetExternalRisks -= this.OnAssetExternalRisksUpdated;
            }
            this.currentAccount = account;
            if (AccountDetailsPanel.IsLinkingEnabled)
            {
                Session.AppContext.Instance().FeatureFlags.GetAccountCache().SetActiveAccount(this.currentAccount);
            }
            if (this.currentAccount != null)
            {
                this.currentAccount.UpdateAssetExternalRisks += this.OnAssetExternalRisksUpdated;
            }
        }

        /// <summary>
        /// Creates the provider and connects every callback it needs: item list, value lookup, key
        /// list, cleanup, and per-account dynamic items. It records the external-risk permission so
        /// that ReInitialize can spot a change later.
        /// </summary>
        public override void InitializeDataProvider()
        {
            this.DataProvider = new VerticalPanelDataProvider2(this.Settings);
            this.DataProvider.Items = AccountDetailsPanel.BuildDataProviderItems(this.DataProvider, this.Settings);
            this.DataProvider.GetValueCallback = new GetValueHandler(this.GetFormattedValue);
            this.DataProvider.PopulateCallback = new PopulateDataHandler(AccountDetailsPanel.GetColumnKeys);
            this.DataProvider.ClearCallback = new ClearDataHandler(AccountDetailsPanel.DisposeItems);
            this.DataProvider.GetItemsCallback = new GetVPDPItems(this.GetDataProviderItems);
            this.externalRiskAllowed = this.IsExternalRiskAllowed;
        }

        /// <summary>
        /// Lists one grid item for each fixed column of a template AccountTableRow built only from
        /// settings. Visibility and colours are copied from an existing item with the same id, so
        /// rebuilding keeps the user's choices. New columns use IsDefaultVisibleColumn, and a
        /// column flagged hidden is never visible. Columns whose header falls in the default Info
        /// group are left out. The template row is disposed before the items are sorted by
        /// SortIndex.
        /// </summary>
        public static List<VerticalPanelDataProviderItem> BuildDataProviderItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            List<VerticalPanelDataProviderItem> items = new List<VerticalPanelDataProviderItem>();
            AccountTableRow row = new AccountTableRow(sett);
            for (int i = 0; i < row.ColumnCount(); i++)
            {
                // The lookup runs inside the loop, so the lambda always sees the current value of
                // i.
                VerticalPanelDataProviderItem previousItem = (VerticalPanelDataProvider.Items == null || VerticalPanelDataProvider.Items.Count == 0) ? null : VerticalPanelDataProvider.Items.Find((VerticalPanelDataProviderItem m) => m.Id == i.ToString());
                ColumnParams columnParams = row.GetColumnParams(i);
                string group = AccountDetailsPanel.GetGroupForHeader(columnParams.HeaderKey, sett);
                if (!(VerticalPanelDataProvider.DataSource is List<Account>) || ((List<Account>)VerticalPanelDataProvider.DataSource).Count <= 1 || !(group == "panel.accountDetails.Groups.4.RiskManagement"))
                {
                    if (!(group == "panel.accountDetails.Groups.5.Info") && !(group == "property.panel.accountDetails.Groups.6.Info"))
                    {
                        items.Add(new VerticalPanelDataProviderItem
                        {
                            id = i.ToString(),
                            Hidden = columnParams.IsHidden,
                            visible = (!columnParams.IsHidden && (previousItem == null ? AccountDetailsPanel.IsDefaultVisibleColumn(i.ToString()) : previousItem.visible)),
                            localizationKey = columnParams.HeaderKey,
                            tooltipKey = Utils.GetTooltipKey(columnParams.HeaderKey, null),
                            Group = group,
                            SortIndex = AccountDetailsPanel.GetSortIndex(i),
                            ValueBackColor = ((previousItem == null) ? Color.Empty : previousItem.ValueBackColor),
                            ValueForeColor = ((previousItem == null) ? Color.Empty : previousItem.ValueForeColor),
                            HeaderBackColor = ((previousItem == null) ? Color.Empty : previousItem.HeaderBackColor),
                            HeaderForeColor = ((previousItem == null) ? Color.Empty : previousItem.HeaderForeColor)
                        });
                    }
                }
            }
            row.Dispose();
            row = null;
            items.Sort((VerticalPanelDataProviderItem a, VerticalPanelDataProviderItem b) => a.SortIndex.CompareTo(b.SortIndex));
            return items;
        }

        /// <summary>
        /// Set as GetItemsCallback. It passes this panel's dynamicProperties so that saved
        /// per-field settings of server-sent items survive each rebuild.
        /// </summary>
        public List<VerticalPanelDataProviderItem> GetDataProviderItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            return AccountDetailsPanel.BuildAccountItems(VerticalPanelDataProvider, sett, this.dynamicProperties);
        }

        public static List<VerticalPanelDataProviderItem> BuildAccountItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            return AccountDetailsPanel.BuildAccountItems(VerticalPanelDataProvider, sett, null);
        }

        /// <summary>
        /// Produces the per-account items shown on top of the fixed columns. It gives null unless
        /// exactly one row with an account is shown. Items are created for each additional info
        /// entry of the row's balance and for each buying-power fund entry. Fund entries take the
        /// group and sort weight of column 20, whose header key is read from a settings-free
        /// template row. The result is sorted by SortIndex.
        /// </summary>
        public static List<VerticalPanelDataProviderItem> BuildAccountItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, Dictionary<string, VerticalPanelDataProviderItem> accountDinamicProperties)
        {
            List<VerticalPanelDataProviderItem> items = new List<VerticalPanelDataProviderItem>();
            List<AccountTableRow> rows = VerticalPanelDataProvider.DataSource as List<AccountTableRow>;
            if (rows == null)
            {
                return null;
            }
            if (rows.Count != 1)
            {
                return null;
            }
            if (rows[0].Account == null)
            {
                return null;
            }
            if (rows[0].AssetBalance != null)
            {
                if (rows[0].AssetBalance.AssetAdditionalInfo != null)
                {
                    foreach (AccountAdditionalInfoItem accountAdditionalInfoItem in rows[0].AssetBalance.AssetAdditionalInfo.Values)
                    {
                        VerticalPanelDataProviderItem verticalPanelDataProviderItem = AccountDetailsPanel.CreateAdditionalInfoItem(accountAdditionalInfoItem, accountDinamicProperties);
                        if (verticalPanelDataProviderItem != null)
                        {
                            items.Add(verticalPanelDataProviderItem);
                        }
                    }
                }
                string buyingPowerKey = new AccountTableRow(null).GetColumnParams(20).HeaderKey;
                foreach (KeyValuePair<string, double> keyValuePair in rows[0].AssetBalance.BuyingPowerAvailableFundsItems)
                {
                    VerticalPanelDataProviderItem item = new VerticalPanelDataProviderItem
                    {
                        Group = AccountDetailsPanel.GetGroupForHeader(buyingPowerKey, sett),
                        SortIndex = AccountDetailsPanel.GetSortIndex(20),
                        LocalizationKey = keyValuePair.Key,
                        Id = keyValuePair.Key
                    };
                    items.Add(item);
                }
            }
            items.Sort((VerticalPanelDataProviderItem a, VerticalPanelDataProviderItem b) => a.SortIndex.CompareTo(b.SortIndex));
            return items;
        }

        /// <summary>
        /// Builds an item from the server description. If user settings for the same APIKey were
        /// saved, it applies them on top, and then it stores the new item under that APIKey. This
        /// way the dictionary always holds the item currently shown, which Properties later saves
        /// and callBack restores.
        /// </summary>
        private static VerticalPanelDataProviderItem CreateAdditionalInfoItem(AccountAdditionalInfoItem accountAdditionalInfoItem, Dictionary<string, VerticalPanelDataProviderItem> accountDinamicProperties)
        {
            VerticalPanelDataProviderItem verticalPanelDataProviderItem = new VerticalPanelDataProviderItem
            {
                Group = accountAdditionalInfoItem.GroupInfo,
                SortIndex = accountAdditionalInfoItem.SortIndex,
                LocalizationKey = accountAdditionalInfoItem.NameKey,
                Id = accountAdditionalInfoItem.APIKey,
                tooltipKey = accountAdditionalInfoItem.ToolTipKey,
                visible = accountAdditionalInfoItem.Visible,
                GroupWeight = accountAdditionalInfoItem.GroupWeight
            };
            VerticalPanelDataProviderItem savedItem = null;
            if (accountDinamicProperties != null)
            {
                if (accountDinamicProperties.TryGetValue(accountAdditionalInfoItem.APIKey, out savedItem))
                {
                    verticalPanelDataProviderItem.Apply(savedItem);
                }
                accountDinamicProperties[accountAdditionalInfoItem.APIKey] = verticalPanelDataProviderItem;
            }
            return verticalPanelDataProviderItem;
        }

        /// <summary>
        /// Resolves one grid cell. With a single row, a numeric key is read as a fixed column
        /// index. Any other key is looked up in the additional info and then in the buying-power
        /// funds, and an unknown key yields an empty string. With several rows, columns 14, 15 and
        /// 60 are computed as ratios across accounts, and other columns are summed by their data
        /// type. Any exception is logged and also yields an empty string, as do a null or empty row
        /// list.
        /// </summary>
        private static object GetItemValue(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, bool needFormat)
        {
            try
            {
                List<AccountTableRow> rows = VerticalPanelDataProvider.DataSource as List<AccountTableRow>;
                bool isColumnIndex = true;
                int columnIndex;
                if (!int.TryParse(key, out columnIndex))
                {
                    isColumnIndex = false;
                }
                if (rows != null && rows.Count == 1)
                {
                    AccountTableRow row = rows[0];
                    object label = null;
                    if (isColumnIndex)
                    {
                        // getColumnLabel returns the display text. Its out label is not used here.
                        return needFormat ? row.getColumnLabel(columnIndex, out label) : row.getValue(columnIndex);
                    }
                    // For a user who is not privileged, when the FUNCTION_DISPLAY_RESULTS
                    // permission check passes for the account, every named item reads as the
                    // translated N/A text. Fixed columns are not affected, because they return
                    // earlier.
                    if (!Utils.IsPrivileged(Session.AppContext.Instance().FeatureFlags.DCache.GetUserManager().CurrentUser()) && Session.AppContext.Instance().FeatureFlags.DCache.GetPermissions().IsAllowed("FUNCTION_DISPLAY_RESULTS", rows[0].Account))
                    {
                        return LocalizationManager.Translate("general.N_A");
                    }
                    AccountAdditionalInfoItem item = AccountDetailsPanel.FindAdditionalInfo(key, row);
                    if (item != null)
                    {
                        if (!needFormat)
                        {
                            return item.Value;
                        }
                        return item.FormatValue(row.AssetBalance);
                    }
                    double value;
                    if (!row.AssetBalance.BuyingPowerAvailableFundsItems.TryGetValue(key, out value))
                    {
                        return "";
                    }
                    if (!needFormat)
                    {
                        return value;
                    }
                    return row.AssetBalance.formatTruncatePrice(value);
                }
                else if (rows != null && rows.Count > 0)
                {
                    // A non-numeric key leaves columnIndex at 0 after the failed TryParse, so in
                    // the multi-row case it is totalled like column 0.
                    if (columnIndex == 15 || columnIndex == 14 || columnIndex == 60)
                    {
                        double totalBalance = 0.0;
                        double totalMaintMargin = 0.0;
                        double totalAvailable = 0.0;
                        foreach (AccountTableRow row in rows)
                        {
                            if (row != null && row.Account != null)
                            {
                                // Totals skip rows without an account. Available funds per account
                                // are its BalancePlusAllRisksCrossPrice minus the balance's
                                // BlockedForOrdersCrossPrice.
                                totalBalance += row.Account.CurrentBalanceCrossPrice;
                                totalMaintMargin += row.AssetBalance.MaintMarginForPositionCrossPrice;
                                totalAvailable += (row.Account.BalancePlusAllRisksCrossPrice - row.AssetBalance.BlockedForOrdersCrossPrice);
                            }
                        }
                        if (columnIndex == 14)
                        {
                            double sum = 0.0;
                            for (int i = 0; i < rows.Count; i++)
                            {
                                // The cast unboxes, so column 42 must return a boxed double. Any
                                // other type throws, and the catch turns the cell into an empty
                                // string.
                                sum += (double)rows[i].getValue(42);
                            }
                            // Column 14 is the sum of column 42 over all rows divided by the total
                            // current balance. For example, 42 values of 200 and 300 against
                            // balances of 4000 and 6000 give 500 / 10000 * 100 = 5 %. A total
                            // balance of zero gives 0 %, as in column 15.
                            double percent = (totalBalance != 0.0) ? sum / totalBalance * 100.0 : 0.0;
                            if (!needFormat)
                            {
                                return percent;
                            }
                            return Utils.GetNumberFormatter().Format(percent) + " %";
                        }
                        else if (columnIndex == 15)
                        {
                            double percent = 0.0;
                            if (totalAvailable != 0.0)
                            {
                                // Maintenance margin as a share of available funds, capped at 100.
                                // For example, 300 of margin against 1200 available gives 25 %,
                                // and 1500 against 1200 gives 100 %. Zero available funds gives 0
                                // %.
                                percent = Math.Min(totalMaintMargin * 100.0 / totalAvailable, 100.0);
                            }
                            if (!needFormat)
                            {
                                return percent;
                            }
                            return Utils.GetNumberFormatter().Format(percent) + " %";
                        }
                        else if (columnIndex == 60)
                        {
                            double sum = 0.0;
                            for (int j = 0; j < rows.Count; j++)
                            {
                                sum += (double)rows[j].getValue(59);
                            }
                            // This uses the same formula as column 14 but sums column 59. It has
                            // the same guard against a zero total balance.
                            double percent = (totalBalance != 0.0) ? sum / totalBalance * 100.0 : 0.0;
                            if (!needFormat)
                            {
                                return percent;
                            }
                            return Utils.GetNumberFormatter().Format(percent) + " %";
                        }
                    }
                    // Only Double, Int and Long columns are summed. Any other type leaves the
                    // total at 0, which is still passed to FormatTotal.
                    QuickTableComparingType quickTableComparingType = (rows.Count > 0) ? rows[0].GetDataType(columnIndex) : default(QuickTableComparingType);
                    double total = 0.0;
                    switch (quickTableComparingType)
                    {
                        case QuickTableComparingType.Double:
                            for (int k = 0; k < rows.Count; k++)
                            {
                                // Each cast must match the exact boxed type of the value, because
                                // a boxed int cannot be unboxed as double.
                                total += (double)rows[k].getValue(columnIndex);
                            }
                            break;
                        case QuickTableComparingType.Int:
                            for (int l = 0; l < rows.Count; l++)
                            {
                                total += (int)rows[l].getValue(columnIndex);
                            }
                            break;
                        case QuickTableComparingType.Long:
                            for (int m = 0; m < rows.Count; m++)
                            {
                                total += (long)rows[m].getValue(columnIndex);
                            }
                            break;
                    }
                    if (rows.Count > 0)
                    {
                        return rows[0].FormatTotal(total, columnIndex);
                    }
                    return Utils.GetNumberFormatter().Format(total);
                }
            }
            catch (Exception ex)
            {
                Utils.LogError(ex);
            }
            return "";
        }

        /// <summary>
        /// Gives null when the row has no balance, the balance has no additional info, or the key
        /// is not in it.
        /// </summary>
        private static AccountAdditionalInfoItem FindAdditionalInfo(string key, AccountTableRow assetBalanceItem)
        {
            AccountAdditionalInfoItem result = null;
            if (assetBalanceItem.AssetBalance?.AssetAdditionalInfo != null)
            {
                assetBalanceItem.AssetBalance.AssetAdditionalInfo.TryGetValue(key, out result);
            }
            return result;
        }

        /// <summary>
        /// Set as PopulateCallback. It supplies the keys of the grid rows to fill. With a single
        /// row, these are its visible column indexes as strings, then its additional info APIKeys,
        /// then its buying-power fund keys, in that order. A single row without an account yields
        /// null. For any other row count, a settings-only template row lists the fixed columns that
        /// a multi-account total can show, leaving out the excluded indexes and columns whose data
        /// type is Skip or the default value.
        /// </summary>
        public static List<string> GetColumnKeys(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            List<AccountTableRow> rows = VerticalPanelDataProvider.DataSource as List<AccountTableRow>;
            if (rows != null && rows.Count == 1)
            {
                if (rows[0].Account == null)
                {
                    return null;
                }
                List<string> keys = new List<string>();
                foreach (int columnIndex in AccountDetailsPanel.GetVisibleColumnIndexes(rows[0], false))
                {
                    keys.Add(columnIndex.ToString());
                }
                AssetBalance assetBalance = rows[0].AssetBalance;
                if (assetBalance == null)
                {
                    return keys;
                }
                if (assetBalance.AssetAdditionalInfo != null)
                {
                    foreach (AccountAdditionalInfoItem accountAdditionalInfoItem in rows[0].AssetBalance.AssetAdditionalInfo.Values)
                    {
                        keys.Add(accountAdditionalInfoItem.APIKey);
                    }
                }
                foreach (KeyValuePair<string, double> keyValuePair in assetBalance.BuyingPowerAvailableFundsItems)
                {
                    keys.Add(keyValuePair.Key);
                }
                return keys;
            }
            AccountTableRow row = new AccountTableRow(sett);
            List<string> columnKeys = new List<string>();
            for (int i = 0; i < row.ColumnCount(); i++)
            {
                // Column 52 is left out only when the template gives it a negative int value. Any
                // other value keeps it.
                if (i != 52 || !(row.getValue(i) is int) || (int)row.getValue(i) >= 0)
                {
                    if (i != 16 && i != 17 && i != 18 && i != 19 && i != 37 && i != 39)
                    {
                        if (i != 40 && (i < 47 || i > 57) && i != 63 && i != 67 && i != 69)
                        {
                            if (i != 12 && i != 13 && i != 44)
                            {
                                QuickTableComparingType quickTableComparingType = row.GetDataType(i);
                                if (quickTableComparingType != QuickTableComparingType.Skip && quickTableComparingType != default(QuickTableComparingType))
                                {
                                    columnKeys.Add(i.ToString());
                                }
                            }
                        }
                    }
                }
            }
            row.Dispose();
            row = null;
            return columnKeys;
        }

        /// <summary>
        /// Lists the fixed columns worth showing for one account row. A column is left out when its
        /// params mark it hidden, or when its value or the matching account limit holds an "unset"
        /// marker. Depending on the column, that marker is -1, 0, null, NaN, an empty string or a
        /// negative number. Columns 97, 98, 99 and 124 are always left out here. Column 68 is kept
        /// only for Forex accounts, and column 105 only when the account has more than one asset
        /// balance. A null row yields an empty list.
        /// </summary>
        public static List<int> GetVisibleColumnIndexes(AccountTableRow assetItem, bool hideInfoBlock = false)
        {
            List<int> list = new List<int>();
            if (assetItem != null)
            {
                for (int i = 0; i < assetItem.ColumnCount(); i++)
                {
                    if (!assetItem.GetColumnParams(i).IsHidden)
                    {
                        // Columns 48 to 57, except 50 and 55, are hidden when their value is 0 or
                        // -1, whether it is stored as a double or an int. Columns 50 and 55 use
                        // the account's own limit fields further down.
                        if (i >= 48 && i <= 57 && i != 55 && i != 50)
                        {
                            object value = assetItem.getValue(i);
                            if (value is double && ((double)value == 0.0 || (double)value == -1.0))
                            {
                                continue;
                            }
                            if (value is int && ((int)value == 0 || (int)value == -1))
                            {
                                continue;
                            }
                        }
                        // These casts unbox, so columns 85 to 88 must return boxed doubles. Other
                        // types would throw out of this method.
                        if ((i == 86 || i == 87 || i == 88) && (double)assetItem.getValue(i) == -1.0)
                        {
                            continue;
                        }
                        if (i == 55)
                        {
                            if (assetItem.Account.MaxOrderCapital == null)
                            {
                                continue;
                            }
                            if (assetItem.Account.MaxOrderCapital == -1.0)
                            {
                                continue;
                            }
                        }
                        if (i == 50 && assetItem.Account.MaxDailyLossLimit == -1.0)
                        {
                            continue;
                        }
                        if (i == 68 && assetItem.Account.AccountType != AccountType.Forex)
                        {
                            continue;
                        }
                        if (i == 85 && (double)assetItem.getValue(i) == -1.0)
                        {
                            continue;
                        }
                        // hideInfoBlock drops every column that AccountTableRow.IsFixedColumn
                        // reports.
                        if (hideInfoBlock && AccountTableRow.IsFixedColumn(i))
                        {
                            continue;
                        }
                        if (i == 89 && assetItem.Account.MaxDailyLossLimit == -1.0)
                        {
                            continue;
                        }
                        if (i == 86 && assetItem.Account.TrailingDrawdownLevel == -1.0)
                        {
                            continue;
                        }
                        if ((i == 88 || i == 90) && assetItem.Account.MaxWeeklyLossLimit == -1.0)
                        {
                            continue;
                        }
                        if ((i == 94 || i == 95) && assetItem.Account.MaxUrealizedLossLimit == -1.0)
                        {
                            continue;
                        }
                        if (i == 96)
                        {
                            object value2 = assetItem.getValue(i);
                            if (value2 == null || (double)value2 < 0.0)
                            {
                                continue;
                            }
                        }
                        if (i == 97 || i == 98 || i == 99 || i == 124)
                        {
                            continue;
                        }
                        if (i == 100 && string.IsNullOrEmpty((string)assetItem.getValue(i)))
                        {
                            continue;
                        }
                        if (i == 101 && (int)assetItem.getValue(i) == -1)
                        {
                            continue;
                        }
                        if (i == 103)
                        {
                            if (assetItem.Account.MaxDrawDownLevel == null)
                            {
                                continue;
                            }
                            if (double.IsNaN(assetItem.Account.MaxDrawDownLevel.Value))
                            {
                                continue;
                            }
                        }
                        if (i == 120)
                        {
                            if (assetItem.Account.MaxRelativeDrawDownLevel == null)
                            {
                                continue;
                            }
                            if (assetItem.Account.MaxRelativeDrawDownLevel == -1.0)
                            {
                                continue;
                            }
                        }
                        if (i == 105 && assetItem.Account.assetBalances.Count <= 1)
                        {
                            continue;
                        }
                        if (i == 122 && assetItem.Account.LossLimitPerTrade == null)
                        {
                            continue;
                        }
                        if (i == 126)
                        {
                            object value3 = assetItem.getValue(i);
                            if (!(value3 is double) || double.IsNaN((double)value3))
                            {
                                continue;
                            }
                        }
                        if (i == 127 && double.IsNaN(assetItem.AssetBalance.MaxRelativeDailyLossLimit))
                        {
                            continue;
                        }
                        list.Add(i);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns header keys instead of indexes. Fixed columns come first, in index order,
        /// without those that LocalizationManager hides. They are followed by the keys of
        /// additional info entries marked Visible and not hidden.
        /// </summary>
        public static List<string> GetVisibleColumnKeys(AccountTableRow assetItem, bool hideInfoBlock = false)
        {
            List<string> list = new List<string>();
            foreach (int index in AccountDetailsPanel.GetVisibleColumnIndexes(assetItem, hideInfoBlock))
            {
                string headerKey = assetItem.GetColumnParams(index).HeaderKey;
                if (!LocalizationManager.IsHidden(headerKey))
                {
                    list.Add(headerKey);
                }
            }
            if (assetItem.AssetBalance?.AssetAdditionalInfo != null)
            {
                foreach (KeyValuePair<string, AccountAdditionalInfoItem> keyValuePair in assetItem.AssetBalance?.AssetAdditionalInfo)
                {
                    if (keyValuePair.Value.Visible && !LocalizationManager.IsHidden(keyValuePair.Key))
                    {
                        list.Add(keyValuePair.Key);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Set as ClearCallback. It disposes every row and empties the same list instance, so
        /// anything else that holds the list sees it empty.
        /// </summary>
        public static void DisposeItems(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            List<AccountTableRow> rows = VerticalPanelDataProvider.DataSource as List<AccountTableRow>;
            if (rows != null)
            {
                for (int i = 0; i < rows.Count; i++)
                {
                    rows[i].Dispose();
                }
                rows.Clear();
            }
        }

        /// <summary>
        /// With a selector, returns the first selected account, so the rows do not have to be
        /// rebuilt first. Otherwise returns the first row's account, or null when there are no
        /// rows.
        /// </summary>
        public override Account GetAccount()
        {
            if (this.userSelector != null)
            {
                return Account.GetFirstAccount(this.userSelector.SelectedAccounts);
            }
            List<AccountTableRow> rows = this.DataProvider.DataSource as List<AccountTableRow>;
            if (rows != null && rows.Count > 0)
            {
                return rows[0].Account;
            }
            return null;
        }

        /// <summary>
        /// Replaces the selection with exactly this one account. It does nothing when there is no
        /// selector.
        /// </summary>
        public void SetLinkedAccount(Account account)
        {
            if (this.userSelector != null)
            {
                this.userSelector.SelectedAccounts = new List<Account>
                {
                    account
                };
            }
        }

        /// <summary>
        /// Wraps the shown account in a list for the linking system, or gives null when no account
        /// is shown.
        /// </summary>
        public override List<Account> GetLinkingAccount()
        {
            Account account = this.GetAccount();
            if (account == null)
            {
                return null;
            }
            return account.ToList();
        }

        /// <summary>
        /// The same handler serves account-added and account-changed events. The linking-settings
        /// handler keeps the link button's enabled state up to date.
        /// </summary>
        protected override void OnConnectToCore()
        {
            if (this.Core != null)
            {
                this.Core.FeatureFlags.GetAccountCache().AddAccountAddedHandler(new AccountEventHandler(this.OnAccountChanged));
                this.Core.FeatureFlags.GetAccountCache().AddAccountChangedHandler(new AccountEventHandler(this.OnAccountChanged));
                this.Core.FeatureFlags.AddLinkingSettingsHandler(new Action(this.UpdateLinkButtonState));
            }
            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            // Each Remove is given a fresh delegate over the same method and instance. Delegates
            // compare equal by method and target, so this matches what OnConnectToCore added.
            if (this.Core != null)
            {
                this.Core.FeatureFlags.GetAccountCache().RemoveAccountAddedHandler(new AccountEventHandler(this.OnAccountChanged));
                this.Core.FeatureFlags.GetAccountCache().RemoveAccountChangedHandler(new AccountEventHandler(this.OnAccountChanged));
                this.Core.FeatureFlags.RemoveLinkingSettingsHandler(new Action(this.UpdateLinkButtonState));
            }
            base.OnDisconnectFromCore();
        }

        /// <summary>
        /// Marshals itself to the UI thread with BeginInvoke when called from another thread. It
        /// rebuilds the fixed items only if the external-risk permission changed, then repopulates.
        /// It creates the compact single-select user selector the first time several accounts
        /// exist, preselecting the user's primary account, and disposes it again when only one
        /// remains. It finishes by updating the link button and the asset selector, and the asset
        /// selector redraws the table.
        /// </summary>
        public override void ReInitialize()
        {
            if (this.InvokeRequired)
            {
                base.BeginInvoke(new MethodInvoker(this.ReInitialize));
                return;
            }
            base.ReInitialize();
            bool externalRisk = this.IsExternalRiskAllowed;
            if (this.externalRiskAllowed != externalRisk)
            {
                this.DataProvider.Items = AccountDetailsPanel.BuildDataProviderItems(this.DataProvider, this.Settings);
                this.externalRiskAllowed = externalRisk;
            }
            this.DataProvider.Populate(this.DataProvider, this.Settings);
            if (this.phoneDealerPanel != null && this.Core != null)
            {
                // The bottom phone-dealer strip is shown only when the core has the phone-dealer
                // function and allows the users-admin function. The same result switches the
                // dealer panel on or off.
                this.bottomPanel.Visible = (this.phoneDealerPanel.IsActive = (this.Core.FeatureFlags.HasFunction("FUNCTION_PHONEDEALER") && this.Core.FeatureFlags.IsFunctionAllowedFor("FUNCTION_USERSADMIN", null)));
                this.bottomPanel.SendToBack();
            }
            if (this.Core != null && this.Core.FeatureFlags.GetAccountCache().HasMultipleAccounts())
            {
                if (this.userSelector == null)
                {
                    this.userSelector = new UserSelectorControl(this.Core.FeatureFlags);
                    this.userSelector.CompactMode = true;
                    this.userSelector.Size = new Size(150, 25);
                    this.userSelector.Location = new Point(3, 5);
                    this.userSelector.LookupControl.AllowMultySelect = false;
                    this.userSelector.LookupControl.SingleClickSelect = true;
                    this.userSelector.SearchBox.AutoOpen = false;
                    this.userSelector.UserChanged += this.OnUserSelectorChanged;
                    this.userSelector.RefreshTooltip();
                    Account primaryAccount = Session.AppContext.Instance().FeatureFlags.GetCurrentUser().PrimaryAccount;
                    this.userSelector.PopulateUsers(primaryAccount.AccountLogin, true);
                    // Keyboard focus goes to the selector's search box, which replaces any earlier
                    // focus targets.
                    this.FocusableControls.Clear();
                    this.FocusableControls.Add(this.userSelector.SearchBox);
                }
                this.linkButton.Visible = true;
                this.userSelector.Visible = true;
            }
            else
            {
                if (this.userSelector != null)
                {
                    if (base.Controls.Contains(this.userSelector))
                    {
                        base.Controls.Remove(this.userSelector);
                    }
                    this.userSelector.UserChanged -= this.OnUserSelectorChanged;
                    this.userSelector.Dispose();
                    this.userSelector = null;
                }
                this.linkButton.Visible = false;
            }
            this.UpdateLinkButtonState();
            this.UpdateAssetSelector();
        }

        /// <summary>
        /// Incoming linked accounts are passed to the selector when one exists. Its change event
        /// then updates this panel through OnUserSelectorChanged. The app argument is not read.
        /// </summary>
        public override void AccountLinking_In(List<Account> accounts, ChartPanelBase app = null)
        {
            if (this.userSelector != null)
            {
                this.userSelector.SetAccounts(accounts);
            }
        }

        /// <summary>
        /// The early return covers the case where jbInit has not built the grid yet. In that case
        /// only the base texts are localized.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (this.PanelGrid == null)
            {
                return;
            }
            if (this.userSelector != null)
            {
                this.userSelector.RefreshTooltip();
            }
            if (this.phoneDealerPanel != null)
            {
                this.phoneDealerPanel.LocalizeTexts();
            }
            if (this.linkButton != null)
            {
                this.linkButton.Tooltip = LocalizationManager.Translate("panel.AccountDetailsPanel.LinkButton.Tooltip");
            }
        }

        /// <summary>
        /// Builds the layout: a top toolbar holding the asset combo box, a link button, a vertical
        /// grid with collapsible groups showing header and value columns, and a bottom strip
        /// holding the phone-dealer panel. The grid is added last and docked Fill, so it takes the
        /// space left over after the top and bottom docked panels.
        /// </summary>
        public override void jbInit()
        {
            this.toolbarPanel = new Panel();
            this.toolbarPanel.Height = 35;
            this.toolbarPanel.Padding = new Padding(1, 5, 1, 5);
            this.toolbarPanel.Dock = DockStyle.Top;
            this.toolbarPanel.MouseLeave += this.OnChildMouseLeave;
            base.Controls.Add(this.toolbarPanel);
            this.assetComboBox = new AdvancedComboBox();
            this.assetComboBox.Size = new Size(100, 25);
            this.assetComboBox.Location = new Point(3, 5);
            this.assetComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            this.assetComboBox.AutoComplete = true;
            this.assetComboBox.Visible = false;
            this.assetComboBox.SelectedIndexChanged += this.OnAssetSelected;
            this.toolbarPanel.Controls.Add(this.assetComboBox);
            this.linkButton = new AdvancedButton
            {
                Name = "accountLinkButton",
                Dock = DockStyle.Right,
                Size = new Size(25, 25),
                Style = AdvancedButtonStyle.Toolbar,
                ImageAlign = ContentAlignment.MiddleCenter,
                MainButtonGroupLocation = AdvancedButtonGroupLocation.Right,
                AutoCheckOnClick = true,
                TabStop = false,
                Checked = AccountDetailsPanel.IsLinkingEnabled
            };
            this.linkButton.CheckedChanged += this.OnLinkButtonCheckedChanged;
            this.PanelGrid = new GridControl();
            this.PanelGrid.Initialize(new VerticalPanelRow(), this);
            this.PanelGrid.AllowGrouping = true;
            this.PanelGrid.VerticalMode = true;
            this.PanelGrid.AllowSorting = false;
            this.PanelGrid.ShowGroupHeaders = true;
            this.PanelGrid.AutoResizeColumns = true;
            this.PanelGrid.AllowColumnHide = true;
            // Rows are filtered through FilterGridRow, and group captions are translated through
            // LocalizeGroup from the group keys set by GetGroupForHeader.
            this.PanelGrid.RowFilter = this.FilterGridRow;
            this.PanelGrid.CollapsibleGroups = true;
            this.PanelGrid.HeaderVisible = false;
            this.PanelGrid.AllowColumnReorder = false;
            this.PanelGrid.AllowColumnResize = false;
            this.PanelGrid.ShowGridLines = false;
            this.PanelGrid.AllowEdit = false;
            this.PanelGrid.MultiSelect = false;
            this.PanelGrid.VisibleColumnCount = 2;
            this.PanelGrid.CellPadding = 3;
            this.PanelGrid.AllowTotal = false;
            this.PanelGrid.UseThemeColors = true;
            this.PanelGrid.KeepSelection = true;
            this.PanelGrid.SelectionMode = GridSelectionMode.Row;
            this.PanelGrid.GroupTextFormatter = new Func<string, string>(this.LocalizeGroup);
            this.PanelGrid.MouseLeave += this.OnChildMouseLeave;
            this.bottomPanel = new BorderedPanel();
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Height = 36;
            this.bottomPanel.Padding = new Padding(3, 1, 0, 0);
            base.Controls.Add(this.bottomPanel);
            this.bottomPanel.SendToBack();
            this.phoneDealerPanel = new PhoneDealerPanel();
            this.phoneDealerPanel.Dock = DockStyle.Fill;
            this.bottomPanel.Controls.Add(this.phoneDealerPanel);
            if (this.Core != null)
            {
                this.bottomPanel.Visible = (this.phoneDealerPanel.IsActive = (this.Core.FeatureFlags.HasFunction("FUNCTION_PHONEDEALER") && this.Core.FeatureFlags.IsFunctionAllowedFor("FUNCTION_USERSADMIN", null)));
            }
            this.CustomBorder(false);
            this.SetDefaultSize(410, 450);
            this.ApplyPanelDefaults();
            this.PanelGrid.Dock = DockStyle.Fill;
            base.Controls.Add(this.PanelGrid);
            this.ProcessHotkeysMenu();
            this.HelpTopic = "accountsPanel.helpIndex";
            this.ThemeChanged();
        }

        /// <summary>
        /// Leaving a child control raises the panel's own MouseLeave only when the pointer is
        /// outside the whole panel as well, and not merely moving between its children.
        /// </summary>
        private void OnChildMouseLeave(object sender, EventArgs e)
        {
            if (!FormUtils.IsMouseOver(this))
            {
                this.OnMouseLeave(e);
            }
        }

        private string LocalizeGroup(string groupValue)
        {
            return LocalizationManager.Translate(groupValue);
        }

        /// <summary>
        /// Acts only on user selections. Refills done by code raise suppressAssetChange, and
        /// entries whose value is not a string name are ignored.
        /// </summary>
        private void OnAssetSelected(object sender, EventArgs e)
        {
            if (!this.suppressAssetChange && this.assetComboBox.SelectedItem is Utils.ComboItem && ((Utils.ComboItem)this.assetComboBox.SelectedItem).value is string)
            {
                this.CurrentAsset = Session.AppContext.Instance().FeatureFlags.DCache.GetAsset((string)((Utils.ComboItem)this.assetComboBox.SelectedItem).value);
            }
        }

        /// <summary>
        /// When linking is being turned off, the account currently in the linking state is pushed
        /// out once more before the shared flag changes. When it is turned on, this panel's account
        /// is pushed out. In both cases every linked panel is then refreshed with UnlinkAllPanels.
        /// </summary>
        private void OnLinkButtonCheckedChanged(object sender, EventArgs e)
        {
            if (!this.linkButton.Checked)
            {
                this.AccountLinking_Out(AccountLinkingState.CurrentAccount.ToList());
            }
            AccountDetailsPanel.IsLinkingEnabled = this.linkButton.Checked;
            if (AccountDetailsPanel.IsLinkingEnabled)
            {
                this.AccountLinking_Out(this.GetLinkingAccount());
            }
            AccountDetailsPanel.UnlinkAllPanels();
            this.PanelGrid.Focus();
        }

        /// <summary>
        /// Gathers the panels from every workspace and the detached panels into one list before
        /// updating them, then calls UpdateLinking with null on each panel that has linking
        /// enabled.
        /// </summary>
        internal static void UnlinkAllPanels()
        {
            List<ChartPanelBase> panels = new List<ChartPanelBase>();
            foreach (Workspace workspace in WorkspaceManager.Instance.Workspaces)
            {
                foreach (ChartPanelBase panel in workspace.Panels)
                {
                    panels.Add(panel);
                }
            }
            panels.AddRange(DetachedPanels.All);
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i].LinkingEnabled)
                {
                    ChartPanelBase.UpdateLinking(panels[i], null);
                }
            }
        }

        /// <summary>
        /// Reapplies theme colours to child controls and rebuilds the link button's style from the
        /// current theme's icons. The checked icon is reused for the pressed and disabled checked
        /// states, and the border and background change only on hover.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            if (this.userSelector != null)
            {
                this.userSelector.ThemeChanged();
            }
            if (this.phoneDealerPanel != null)
            {
                this.phoneDealerPanel.ThemeChanged();
            }
            Theme theme = AppStyle.Instance().CurrentTheme;
            if (this.bottomPanel != null)
            {
                this.bottomPanel.BackColor = theme.Colors.Window_BackgroundColor;
            }
            if (this.linkButton != null)
            {
                ButtonStyleBuilder buttonStyle = ButtonStyleBuilder.Create(AdvancedButtonStyle.Toolbar);
                Bitmap image = theme.GetBitmap("components.window_header.account_default.png", IconSize.Small);
                Bitmap hoverImage = theme.GetBitmap("components.window_header.account_hover.png", IconSize.Small);
                Bitmap disabledImage = theme.GetBitmap("components.window_header.account_disabled.png", IconSize.Small);
                Bitmap pressedImage = theme.GetBitmap("components.window_header.account_pressed.png", IconSize.Small);
                Bitmap checkedImage = theme.GetBitmap("components.window_header.account_checked.png", IconSize.Small);
                Bitmap checkedHoverImage = theme.GetBitmap("components.window_header.account_checked_hover.png", IconSize.Small);
                buttonStyle.SetImages(image, hoverImage, pressedImage, disabledImage);
                buttonStyle.SetCheckedImages(checkedImage, checkedHoverImage, checkedImage, checkedImage);
                Color backgroundColor = theme.Colors.Window_BackgroundColor;
                Color hoverColor = theme.Colors.Button_Toolbar_BackgroundHoverColor;
                buttonStyle.SetBorderColors(backgroundColor, hoverColor, backgroundColor, backgroundColor);
                buttonStyle.SetBackgroundColors(backgroundColor, hoverColor, backgroundColor, backgroundColor);
                this.linkButton.ApplyStyles(buttonStyle);
            }
        }

        public override string PanelHeader
        {
            get
            {
                return LocalizationManager.Translate("panel.AccountDetailsPanel");
            }
        }

        /// <summary>
        /// Does nothing beyond the base populate unless the panel is showing. It refreshes the
        /// selector list while keeping the selection. It then applies a pending selection: the
        /// account saved with the panel's properties comes first, otherwise the static
        /// PendingAccountLogin, resolved by id to a login or used as it stands. Both are cleared
        /// once used. Without a selector, the default account is shown on its default balance.
        /// Finally the link button and the external-risk subscription are synced.
        /// </summary>
        public override void populate()
        {
            base.populate();
            if (this.CurrentState != PanelState.Showing)
            {
                return;
            }
            if (this.userSelector != null)
            {
                this.userSelector.PopulateUsers(Account.GetAccountsNames(this.userSelector.SelectedAccounts), true);
            }
            if (this.phoneDealerPanel != null && this.phoneDealerPanel.IsActive)
            {
                this.phoneDealerPanel.Populate();
            }
            string text;
            if (!string.IsNullOrEmpty(this.pendingSelectedAccount))
            {
                text = this.pendingSelectedAccount;
            }
            else
            {
                Account account = Session.AppContext.Instance().FeatureFlags.GetAccountCache().FindAccountById(AccountDetailsPanel.PendingAccountLogin);
                text = (((account != null) ? account.AccountLogin : null) ?? AccountDetailsPanel.PendingAccountLogin);
            }
            string accountName = text;
            if (!string.IsNullOrEmpty(accountName))
            {
                this.SelectAccount(accountName);
                AccountDetailsPanel.PendingAccountLogin = (this.pendingSelectedAccount = null);
            }
            if (this.userSelector == null)
            {
                if (this.Core?.FeatureFlags.DCache?.GetUserManager().CurrentUser() != null)
                {
                    Account defaultAccount = Session.AppContext.Instance().FeatureFlags.GetAccountCache().GetDefaultAccount();
                    // If the default account has no default balance, the previous rows stay in
                    // place, but the asset selector is still refreshed.
                    if (defaultAccount.assetBalanceDefault != null)
                    {
                        AccountTableRow row = new AccountTableRow(defaultAccount, this.Core.GetSettings(), defaultAccount.assetBalanceDefault, defaultAccount.assetBalanceDefault.Asset);
                        this.DataProvider.DataSource = new List<AccountTableRow>
                        {
                            row
                        };
                    }
                    this.UpdateAssetSelector();
                }
            }
            if (this.linkButton != null)
            {
                this.linkButton.Checked = AccountDetailsPanel.IsLinkingEnabled;
            }
            this.SetCurrentAccount(this.GetAccount());
        }

        public override string ToString()
        {
            return "ACCOUNTDETAILSPANEL";
        }

        /// <summary>
        /// Detaching the selector handler and passing null to SetCurrentAccount stops account
        /// events from reaching a destroyed panel. The phone-dealer panel is destroyed and released
        /// before the base cleanup.
        /// </summary>
        public override void destroy()
        {
            if (this.userSelector != null)
            {
                this.userSelector.UserChanged -= this.OnUserSelectorChanged;
            }
            this.SetCurrentAccount(null);
            if (this.phoneDealerPanel != null)
            {
                this.phoneDealerPanel.Destroy();
                this.phoneDealerPanel = null;
            }
            base.destroy();
        }

        /// <summary>
        /// Saves the panel's settings without the sort options. Each dynamic item is added as a
        /// hidden entry of type 221 under its id, and the selector's current selection as a hidden
        /// entry of type 3. Looking up dynamicProperties by item.Id relies on each key equalling
        /// its item's Id, which CreateAdditionalInfoItem sets from the same APIKey.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList arrayList = base.Properties;
                OrderParam.RemoveByName(arrayList, "property.AutoSort");
                OrderParam.RemoveByName(arrayList, "sortLocked");
                foreach (VerticalPanelDataProviderItem item in this.dynamicProperties.Values)
                {
                    string id = item.Id;
                    arrayList.Add(new OrderParam(id, this.dynamicProperties[id].Properties, 221, "property.hidden"));
                }
                if (this.userSelector != null)
                {
                    arrayList.Add(new OrderParam("selectedAccount", this.userSelector.LookupControl.SelectedItem, 3, "property.hidden"));
                }
                return arrayList;
            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Restores what Properties saved. Only ids already present in dynamicProperties are read
        /// back, so settings for a server field not yet seen are not applied here. A type 221 entry
        /// is rebuilt from its list, and any other type is parsed from text. The saved account is
        /// kept in pendingSelectedAccount until the next populate applies it.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            foreach (VerticalPanelDataProviderItem item in this.dynamicProperties.Values)
            {
                string id = item.Id;
                OrderParam property = OrderParam.Find(properties, id);
                if (property != null)
                {
                    VerticalPanelDataProviderItem verticalPanelDataProviderItem;
                    if (property.GetTypeId() == 221)
                    {
                        verticalPanelDataProviderItem = new VerticalPanelDataProviderItem((ArrayList)property.GetValue());
                    }
                    else
                    {
                        verticalPanelDataProviderItem = (ValueParser.Parse(property.GetValue().ToString()) as VerticalPanelDataProviderItem);
                    }
                    this.dynamicProperties[id].Apply(verticalPanelDataProviderItem);
                }
            }
            OrderParam selectedAccountProperty = OrderParam.Find(properties, "selectedAccount");
            if (selectedAccountProperty != null)
            {
                this.pendingSelectedAccount = selectedAccountProperty.GetValue().ToString();
            }
        }

        /// <summary>
        /// Left empty, so the base popup menu is not shown for this panel.
        /// </summary>
        public override void show_Popup(object sender, EventArgs e)
        {
        }

        protected override void ShowExportScreen(object sender, EventArgs e)
        {
            ExportDialog.Show(ExportMode.Table, this.PanelGrid, this.VisName, this, MainWindow.Instance, !LocalizationManager.IsHidden("panel.menu.Print") && this.AllowPrintMenuPoint);
        }

        /// <summary>
        /// Always false, so the panel can be hidden, for example with Escape, but never closed.
        /// </summary>
        public override bool CanClose()
        {
            return false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                this.Visible = false;
            }
        }

        /// <summary>
        /// Runs on the thread of ControlUtils.SyncControl. When linking is forced, the button is
        /// checked and locked. Checking it raises CheckedChanged and, if it was unchecked, turns
        /// linking on. Otherwise the button is only re-enabled and keeps its checked state. Any
        /// exception, for instance before the button exists, is swallowed.
        /// </summary>
        private void UpdateLinkButtonState()
        {
            try
            {
                if (ControlUtils.SyncControl.InvokeRequired)
                {
                    ControlUtils.SyncControl.BeginInvoke(new Action(delegate ()
                    {
                        this.UpdateLinkButtonState();
                    }));
                }
                else if (LinkingSettings.IsLinkingForced())
                {
                    this.linkButton.Checked = true;
                    this.linkButton.Enabled = false;
                }
                else
                {
                    this.linkButton.Enabled = true;
                }
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
        }

        /// <summary>
        /// Forwards to UpdateLinkButtonState. The linking-settings event is wired to
        /// UpdateLinkButtonState directly.
        /// </summary>
        private void OnLinkingSettingsChanged()
        {
            this.UpdateLinkButtonState();
        }
    }
}
