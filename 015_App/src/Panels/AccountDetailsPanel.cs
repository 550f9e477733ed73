/*
 * Shows the selected account's figures as a grouped two-column table. A data provider holds a list
 * of AccountTableRow wrappers, and static helpers supply its row keys, group headers, sort
 * positions and formatted or raw values. Fixed rows come from the row's numbered columns. Dynamic
 * rows come from the account's and the asset balance's additional-info dictionaries, whose layout
 * overrides live in accountDynamicProperties and are saved with the panel properties. In
 * multi-account mode, ReInitialize creates a UserSelector whose changes run LoadSelectedAccounts
 * and then PopulateAssets, which sets SelectedAsset and refreshes the table. Account linking state
 * is static, so it is shared by every instance of the panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.util;
using AccountsPanel;
using App.Assets;
using Calendar;
using HotKeys;
using Localization;
using QuickTables;

namespace Panels
{
    /// <summary>
    /// Accounts details panel class object
    /// </summary>
    [ControlName("AccountDetailsPanel")]
    public partial class AccountDetailsPanel : VerticalApplicationPanel
    {
        #region account linking
        /// <summary>
        /// Event that is raised whenever the selected user changes
        /// </summary>
        public event ActionCallback SelectedUserChanged;
        /// <summary>
        /// The getter passes the base flag through unchanged. The setter also keeps the toolbar
        /// strip's visibility in step with that flag.
        /// </summary>
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                // The chained assignment stores the value in the base property first and then
                // applies the same value to toolbarPanel.Visible.
                toolbarPanel.Visible = base.ShowToolBar = value;
            }
        }
        /// <summary>
        /// Checks FUNCTION_EXT_RISK for the user taken from the panel settings. When the settings
        /// or their user are null, it checks the data cache's user instead. ReInitialize compares
        /// this result with showExtRisk to decide whether the fixed column items must be rebuilt.
        /// </summary>
        bool IsExtRiskEnabled
        {
            get
            {
                User account = Settings?.User;

                if (account == null)
                {
                    account = AppContext2.AppContext.CurrentUser().FunctionAccess.DCache.User;
                }
                return AppContext2.AppContext.CurrentUser().FunctionAccess.IsFunctionEnabled("FUNCTION_EXT_RISK", account);
            }
        }
        /// <summary>
        /// The backing field is static, so switching linking on or off from one panel changes it
        /// for every AccountDetailsPanel. Only code in the same assembly can set it.
        /// </summary>
        public static bool AccountLinkingEnabled
        {
            get { return accountLinkingEnabled; }
            internal set { accountLinkingEnabled = value; }
        }
        /// <summary>
        /// This is also static and shared by all instances. populate uses it only when no account
        /// was restored from a saved layout, and then clears it so that it is applied once.
        /// </summary>
        public static string PendingAccountKey
        {
            get { return pendingAccountKey; }
            internal set { pendingAccountKey = value; }
        }

        /// <summary>
        /// Function returns an asset balance item to display for the two specified system items
        /// </summary>
        public (AccountDetailsRow lefSd, AccountDetailsRow rightSd) FindPairItems(string leftItemKey, string rightItemKey)
        {
            #region variables - initialize left and right
            // The table rows are scanned once. The loop remembers the rows whose Key equals each
            // requested key, plus the first row with a non-empty key as a fallback. For example,
            // with row keys "", "A", "B", "C" and a request for ("C", "X"), left becomes C and
            // right falls back to A.
            AccountDetailsRow left = null;
            AccountDetailsRow right = null;
            AccountDetailsRow accEstimateValueItem = null;
            #endregion variables - initialize left and right
            #region for each row in the table, check if left or right
            for (int i = 0; i < SelectionState.Rows.Count; i++)
            {
                // Rows whose Detail is not an AccountDetailsRow make the as-cast yield null and
                // are skipped.
                AccountDetailsRow tableRow = SelectionState.Rows[i].Detail as AccountDetailsRow;

                if (tableRow != null)
                {
                    #region if it's the first row with a key, save it for us as default
                    if (accEstimateValueItem == null && !string.IsNullOrEmpty(tableRow.Key))
                    {
                        accEstimateValueItem = tableRow;
                    }
                    #endregion if it's the first row with a key, save it for us as default
                    #region if it's the "left item", assign it to left
                    // Because the right key is only tested in the else branch, a row that matches
                    // the left key is never taken as right. When both keys are equal, right is
                    // therefore left unmatched and falls back to the default row.
                    if (tableRow.Key.Equals(leftItemKey))
                    {
                        left = tableRow;
                    }
                    #endregion if it's the "left item", assign it to left
                    #region if it's the "right item", assign it to right
                    else if (tableRow.Key.Equals(rightItemKey))
                    {
                        right = tableRow;
                    }
                    #endregion if it's the "right item", assign it to right
                }
                #region if both left and right are set, stop
                // The loop stops as soon as both sides are found. Later rows, including any
                // duplicates of the same keys, are never examined.
                if (left != null && right != null)
                    break;
                #endregion if both left and right are set, stop
            }
            #endregion for each row in the table, check if left or right
            #region if left is not assigned or it's headerkey, set default to the first item with a key
            // A matched row with an empty key is replaced by the fallback. If no row had a key at
            // all, both sides of the returned pair are null.
            if (left == null || string.IsNullOrEmpty(left.Key))
            {
                left = accEstimateValueItem;
            }
            #endregion if left is not assigned or it's headerkey, set default to the first item with a key
            #region if right is not assigned or it's headerkey, set default to the first item with a key
            if (right == null || string.IsNullOrEmpty(right.Key))
            {
                right = accEstimateValueItem;
            }
            #endregion if right is not assigned or it's headerkey, set default to the first item with a key
            return (left, right);
        }
        /// <summary>
        /// This is the provider's ValueGetter, wired in InitializeDataProvider. It reads from the
        /// panel's own DataProvider and Settings and turns the formatted result into a string, so a
        /// failed lookup produces the empty string that GetValue returns.
        /// </summary>
        public string GetFormattedValue(string key, VerticalPanelDataProvider2 provider = null, SessionSettings settings = null)
        {
            return GetValue(key, DataProvider, Settings, true).ToString();
        }
        /// <summary>
        /// Same lookup as the formatted version, but it returns the underlying object, such as a
        /// boxed double or an additional-info Value. It returns an empty string when the key is not
        /// found or an exception is logged.
        /// </summary>
        public object GetRawValue(string key)
        {
            return GetValue(key, DataProvider, Settings, false);
        }
        public static string GetGroupKey(string headerKey, SessionSettings sett)
        {
            // Maps a column's localization key to the localization key of its group header.
            // Matching is exact and case-sensitive. For example, "panel.accounts.Leverage" lands
            // in the Margin group.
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
                case "panel.accounts.CashBalance":
                case "panel.accounts.StocksValue":
                case "panel.accounts.OptionValue":
                case "panel.accounts.BuyingPower":
                case "panel.accounts.AvailableMargin":
                case "panel.accounts.StocksLiquidity":
                case "panel.accounts.LockedBalance":
                case "panel.accounts.UnsettledCash":
                case "panel.accounts.Estimate value":
                    // Keys listed above this return go under the General header, which is the
                    // first group by its numbering.
                    return "property.panel.accountDetails.Groups.1.General";
                case "panel.accounts.MarginAvailableReal":
                case "panel.accounts.BlockedForStocksNew":
                case "panel.accounts.MarginBeforeWarning":
                case "panel.accounts.WaivedMargin":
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
                    // Margin and requirement fields share the Margin header.
                    return "property.panel.accountDetails.Groups.2.Margin";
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
                    // Per-day figures are grouped under TodayResults.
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
                case "panel.accounts.MaxPendingOrdersValue":
                case "panel.accounts.AllowOvernightTrading":
                case "panel.accounts.TrailingDrawdownLevel":
                case "panel.accounts.VolumeLimitForFutures":
                case "panel.accounts.VolumeLimitForOptions":
                case "panel.accounts.MaxPositionQtyPerSymbol":
                case "panel.accounts.TotalMaxPositionsQty":
                case "panel.accounts.VolumeLimitForEquities":
                    // Limit and loss settings go under RiskManagement.
                    return "property.panel.accountDetails.Groups.5.RiskManagement";
                case "panel.accounts.Spreads":
                case "panel.accounts.Murkups":
                case "panel.accounts.Commissions":
                case "panel.accounts.InsertOnBalance":
                case "panel.accounts.MarginAndRisks":
                case "panel.accounts.MarketDataCharging":
                case "panel.accounts.Swap":
                    // This return value has no "property." prefix, unlike the other group keys in
                    // this switch.
                    return "panel.accountDetails.Groups.55.Plans";
                default:
                    // Any unlisted key, including null, lands in Info. BuildColumnItems drops
                    // every column in this group, so a column whose key is missing from this
                    // switch never appears among the fixed rows.
                    return "property.panel.accountDetails.Groups.6.Info";
            }
        }
        /// <summary>
        /// Returns group name from account
        /// </summary>
        public static string GetGroupInfo(AccountTableRow assetBalanceItem, string headerKey)
        {
            #region if item is not null and contains key in AccountAdditionalInfo
            // Account-level additional info takes precedence over asset-level info. The static
            // mapping is used only when neither dictionary holds the key. A null row, account,
            // balance or dictionary simply falls through to the next check. Matching entries are
            // cast to AdditionalInfoItem, so any other IAdditionalInfo implementation would throw
            // InvalidCastException here.
            if (assetBalanceItem?.Account?.AccountAdditionalInfo != null
                && assetBalanceItem.Account.AccountAdditionalInfo.ContainsKey(headerKey))
            {
                return ((AdditionalInfoItem)assetBalanceItem.Account.AccountAdditionalInfo[headerKey]).GroupInfo;
            }
            #endregion if item is not null and contains key in AccountAdditionalInfo

            #region if item is not null and contains key in AssetAdditionalInfo
            if (assetBalanceItem?.AssetBalance?.AssetAdditionalInfo != null
                && assetBalanceItem.AssetBalance.AssetAdditionalInfo.ContainsKey(headerKey))
            {
                return ((AdditionalInfoItem)assetBalanceItem.AssetBalance.AssetAdditionalInfo[headerKey]).GroupInfo;
            }
            #endregion if item is not null and contains key in AssetAdditionalInfo

            // The fallback passes null settings to the static mapping.
            return GetGroupKey(headerKey, null);
        }
        /// <summary>
        /// Returns SortIndex from X value
        /// It depending from order of fields which we receive from API
        /// </summary>
        public static int GetColumnSortOrder(int columnIndex)
        {
            // Maps an AccountTableRow column index to its display sort position; the column index
            // itself says nothing about order. For example, column 2 yields 6 and sorts before
            // column 6, which yields 11. Column 84 yields 47 and so falls between columns 36 (46)
            // and 24 (51). Unlisted indexes return 1000 and sort after every listed column.
            switch (columnIndex)
            {
                case 2: return 6;
                case 6: return 11;
                case 43: return 16;
                case 35: return 21;
                case 61: return 26;
                case 20: return 31;
                case 3: return 41;
                case 36: return 46;
                case 24: return 51;
                case 70: return 56;
                case 66: return 61;
                case 84: return 47;
                case 34: return 71;
                case 92: return 76;
                case 93: return 81;
                case 104: return 86;
                case 59: return 205;
                case 60: return 210;
                case 42: return 215;
                case 14: return 220;
                case 110: return 221;
                case 15: return 225;
                case 16: return 230;
                case 58: return 235;
                case 17: return 240;
                case 21: return 245;
                case 23: return 250;
                case 44: return 255;
                case 12: return 260;
                case 13: return 265;
                case 45: return 270;
                case 46: return 275;
                case 72: return 280;
                case 73: return 285;
                case 74: return 290;
                case 91: return 293;
                case 19: return 294;
                case 102: return 295;
                case 105: return 296;
                case 107: return 297;
                case 108: return 298;
                case 109: return 299;
                case 39: return 305;
                case 40: return 310;
                case 5: return 315;
                case 4: return 320;
                case 11: return 325;
                case 10: return 330;
                case 37: return 335;
                case 29: return 405;
                case 31: return 410;
                case 30: return 415;
                case 32: return 420;
                case 33: return 425;
                case 68: return 430;
                case 71: return 435;
                case 48: return 505;
                case 49: return 510;
                case 50: return 515;
                case 89: return 516;
                case 88: return 517;
                case 90: return 518;
                case 86: return 519;
                case 87: return 520;
                case 52: return 525;
                case 53: return 530;
                case 54: return 535;
                case 55: return 540;
                case 56: return 545;
                case 57: return 550;
                case 62: return 555;
                case 85: return 560;
                case 97: return 565;
                case 98: return 570;
                case 99: return 575;
                case 103: return 580;
                case 75: return 605;
                case 76: return 610;
                case 77: return 615;
                case 78: return 620;
                case 79: return 625;
                case 80: return 630;
                case 81: return 635;
                case 27: return 705;
                case 25: return 710;
                case 26: return 715;
                case 38: return 720;
                case 28: return 725;
                case 1: return 730;
                case 67: return 735;
                case 7: return 740;
                case 63: return 745;
                case 9: return 750;
                case 0: return 755;
                case 41: return 760;
                case 64: return 765;
                case 65: return 770;
                case 69: return 775;
                case 100: return 780;
                // These four columns share 785. List.Sort is not stable, so their order relative
                // to each other is not fixed.
                case 8:
                case 18:
                case 22:
                case 47: return 785;
                default: return 1000;
            }
        }
        /// <summary>
        /// Returns SortIndex of accountAdditionalInfoItem depending from headerKey
        /// </summary>
        public static int GetItemSortIndex(AccountTableRow assetBalanceItem, string headerKey)
        {
            // A null row gives -1 here, and the method then skips straight to the dictionary
            // checks, which also fail for a null row.
            int columnIndex = assetBalanceItem?.FindColumnIndex(headerKey) ?? -1;

            #region if key is a column of the item
            if (columnIndex != -1)
            {
                // A key that names a fixed column wins, even if the same key also exists in the
                // additional-info dictionaries.
                return GetColumnSortOrder(columnIndex);
            }
            #endregion if key is a column of the item
            #region if item is not null and contains key in AccountAdditionalInfo
            else if (assetBalanceItem?.Account?.AccountAdditionalInfo != null
                && assetBalanceItem.Account.AccountAdditionalInfo.TryGetValue(headerKey, out IAdditionalInfo accountAdditionalInfoItem))
            {
                // The SortIndex for dynamic rows comes from the server-provided item, checked in
                // the account dictionary before the asset dictionary.
                return ((AdditionalInfoItem)accountAdditionalInfoItem).SortIndex;
            }
            #endregion if item is not null and contains key in AccountAdditionalInfo
            #region if item is not null and contains key in AssetAdditionalInfo
            else if (assetBalanceItem?.AssetBalance?.AssetAdditionalInfo != null
                && assetBalanceItem.AssetBalance.AssetAdditionalInfo.TryGetValue(headerKey, out IAdditionalInfo assetAdditionalInfoItem))
            {
                return ((AdditionalInfoItem)assetAdditionalInfoItem).SortIndex;
            }
            #endregion if item is not null and contains key in AssetAdditionalInfo
            // Returned when the key is found nowhere. This value is lower than every position
            // GetColumnSortOrder can produce.
            return -1;
        }
        /// <summary>
        /// Returns if key is visible or not
        /// </summary>
        public static bool IsVisibleColumnKey(string key)
        {
            // The key is expected to be a column index written as text. Non-numeric text makes
            // Convert.ToInt32 throw, and the catch turns that into false. A null string converts
            // to 0, which is in the list, so it yields true. BuildColumnItems uses this only as
            // the default visibility when no saved item exists for a column.
            try
            {
                var columnIndex = Convert.ToInt32(key);

                switch (columnIndex)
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
                        return true;
                    default:
                        return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Sets current account(s) to display
        /// </summary>
        public static void LoadSelectedAccounts(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, DataCache2 multiCache, string selectedAccs, out AccountGroup currentGroupAcc)
        {
            // selectedAccs is read in this order: empty or null selects the first cached account;
            // "All" selects every account; text containing a comma is treated as a list of logins;
            // anything else is tried as a group name and then as a single login. In every branch,
            // accounts without a default asset balance are left out. currentGroupAcc is set only
            // by the group branch and is cleared otherwise.
            currentGroupAcc = null;
            List<AccountTableRow> tempAssetList = new List<AccountTableRow>();

            if (!string.IsNullOrEmpty(selectedAccs))
            {
                if (selectedAccs == "All")
                {
                    // "All" must match exactly, including case.
                    var localAccs = multiCache.GetAll().GetAccounts();

                    for (int i = 0; i < localAccs.Count; i++)
                    {
                        var account = localAccs[i];

                        if (account != null
                            && account != null
                            && account.assetBalanceDefault != null)
                        {
                            var ab = new AccountTableRow(account, sett, account.assetBalanceDefault, account.assetBalanceDefault.Asset);
                            if (ab != null && ab.Account != null)
                            {
                                tempAssetList.Add(ab);
                            }
                        }
                    }
                }
                else if (selectedAccs.Contains(","))
                {
                    // Empty entries are removed, so "a,,b," yields a and b. Entries are not
                    // trimmed, so "a, b" looks up " b". Logins that are not found are skipped
                    // silently, and a login listed twice gives two rows.
                    var accs = selectedAccs.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (var acc in accs)
                    {
                        var account = multiCache.GetAll().GetAccount(acc);
                        if (account != null && account.assetBalanceDefault != null)
                        {
                            var ab = new AccountTableRow(account, sett, account.assetBalanceDefault, account.assetBalanceDefault.Asset);
                            if (ab != null && ab.Account != null)
                            {
                                tempAssetList.Add(ab);
                            }
                        }
                    }
                }
                else
                {
                    // The group lookup comes first, so a group name hides an account login with
                    // the same text.
                    AccountGroup group = multiCache.GetGroups().GetGroup(selectedAccs);
                    if (group != null)
                    {
                        #region group
                        currentGroupAcc = group;
                        foreach (AccountGroupItem groupItem in group.GetAll())
                        {
                            // In the group branch, rows are added without the extra non-null
                            // Account check that the other branches make.
                            if (groupItem.ResolveAccount() != null
                                && groupItem.ResolveAccount().assetBalanceDefault != null)
                            {
                                var ab = new AccountTableRow(groupItem.ResolveAccount(), sett, groupItem.ResolveAccount().assetBalanceDefault, groupItem.ResolveAccount().assetBalanceDefault.Asset);
                                tempAssetList.Add(ab);
                            }
                        }
                        #endregion group
                    }
                    else
                    {
                        var account = multiCache.GetAll().GetAccount(selectedAccs);
                        if (account != null && account.assetBalanceDefault != null)
                        {
                            var ab = new AccountTableRow(account, sett, account.assetBalanceDefault, account.assetBalanceDefault.Asset);
                            if (ab != null && ab.Account != null)
                            {
                                tempAssetList.Add(ab);
                            }
                        }
                    }
                }
            }
            else
            {
                // With no selection, only the first cached account is shown. If the cache holds no
                // accounts, the list stays empty.
                var accounts = multiCache.GetAll().GetAccounts();
                if (accounts != null && accounts.Count > 0 && accounts[0] != null && accounts[0] != null)
                {
                    var account = accounts[0];

                    if (account != null && account.assetBalanceDefault != null)
                    {
                        var ab = new AccountTableRow(account, sett, account.assetBalanceDefault, account.assetBalanceDefault.Asset);
                        if (ab != null && ab.Account != null)
                        {
                            tempAssetList.Add(ab);
                        }
                    }
                }
            }
            // Data is replaced even with an empty list, so a selection that matches nothing clears
            // the table.
            VerticalPanelDataProvider.Data = tempAssetList;
        }
        /// <summary>
        /// Actions on user changes
        /// </summary>
        void OnAccountChanged(DataCache sender, Account acc)
        {
            // Registered in OnConnectToCore for both account-added and account-updated events. A
            // null account is ignored.
            if (acc == null)
                return;
            // A rebuild happens only once the cache becomes multi-account while no selector exists
            // yet, which lets ReInitialize create the selector. After that, account changes are
            // not handled here.
            if (AppContext2.AppContext.CurrentUser().FunctionAccess.GetAll().IsMultiAccount() && userSelector == null)
                ReInitialize();
        }
        /// <summary>
        /// Actions on account changes
        /// </summary>
        public void SelectAccountItem(string accItem)
        {
            // Does nothing in single-account mode, where no selector exists, or for a null item.
            if (accItem != null && userSelector != null)
            {
                // The lookup tries three things in order: the resolved Account object in the
                // lookup items, then the raw text, and finally the first available item. An
                // unknown key therefore still selects something whenever the lookup is not empty.
                Account account = AppContext2.AppContext.CurrentUser().FunctionAccess.GetAll().GetAccount(accItem);
                if (account != null
                    && userSelector.Lookup.Items.Contains(account))
                {
                    userSelector.SelectedLogins = account.AccountLogin;
                }
                else if (userSelector.Lookup.Items.Contains(accItem))
                {
                    userSelector.SelectedLogins = accItem;
                }
                else if (userSelector.Lookup.Items.Count > 0)
                {
                    userSelector.SelectedLogins = userSelector.Lookup.Items[0].ToString();
                }
            }
        }
        /// <summary>
        /// Creates AccountMultiItem list by geiving Named account group
        /// </summary>
        public static void LoadGroupItems(AccountGroup accGroup, string account, AccountGroup currentGroupAcc, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            // Builds the rows only from currentGroupAcc's items, so a null currentGroupAcc throws
            // NullReferenceException. Items whose account cannot be resolved or has no default
            // balance are left out, and the result replaces the provider's Data.
            List<AccountTableRow> tempAssetList = new List<AccountTableRow>();

            foreach (AccountGroupItem groupItem in currentGroupAcc.GetAll())
            {
                if (groupItem.ResolveAccount() != null
                    && groupItem.ResolveAccount().assetBalanceDefault != null)
                {
                    var ab = new AccountTableRow(groupItem.ResolveAccount(), sett, groupItem.ResolveAccount().assetBalanceDefault, groupItem.ResolveAccount().assetBalanceDefault.Asset);
                    tempAssetList.Add(ab);
                }
            }

            VerticalPanelDataProvider.Data = tempAssetList;
        }
        /// <summary>
        /// The order matters here. The risk subscription is moved first, because getAccount reads
        /// the selector's new login. Next the rows are rebuilt, and then PopulateAssets sets the
        /// asset and refreshes the table. Only after that are linked panels, the info blocks and
        /// SelectedUserChanged listeners told about the change.
        /// </summary>
        void UserSelector_UserChanged(object sender, EventArgs e)
        {
            SubscribeAccountRisks(getAccount());

            // The user's FunctionAccess is passed as the DataCache2 source, and the group found,
            // if any, is stored in the currentGroupAcc field.
            LoadSelectedAccounts(DataProvider, Settings, AppContext2.AppContext.CurrentUser().FunctionAccess, userSelector.SelectedLogins, out currentGroupAcc);
            PopulateAssets();
            // The login is broadcast to linked panels only when the shared linking flag is on and
            // the selector is not suppressing linking.
            if (!userSelector.SuppressLinking && AccountLinkingEnabled)
            {
                AccountLinking_Out(userSelector.SelectedLogins);
            }
            if (infoBlocks != null)
            {
                infoBlocks.AccountName = userSelector.SelectedLogins;
            }

            #region notify that selected user has changed
            SelectedUserChanged?.Invoke();
            #endregion notify that selected user has changed
        }
        /// <summary>
        /// Handle asset external risks update event
        /// </summary>
        /// <param name="asset"></param>
        void OnAssetExternalRisksUpdated(Asset asset)
        {
            // Subscribed through SubscribeAccountRisks. A rebuild happens when no asset is
            // selected or the update concerns the selected asset; updates for other assets are
            // ignored.
            if (SelectedAsset == null || SelectedAsset == asset)
            {
                ReInitialize();
            }
        }
        /// <summary>
        /// Populates combobox with asset currencies
        /// Depends on whether row filter asset changes or not
        /// </summary>
        void PopulateAssets()
        {
            try
            {
                #region settings
                // isUpdatingAssets stops AssetComboBox_SelectedIndexChanged from reacting while
                // the combo is filled and selected in code. The finally block clears the flag and
                // refreshes the table even if something throws.
                isUpdatingAssets = true;
                isMultiAsset = false;
                // The asset combo is needed only when exactly one row is shown and its account has
                // more than one asset balance. Several rows, a single balance, or Data of another
                // type all hide it.
                if (DataProvider.Data is List<AccountTableRow>)
                {
                    List<AccountTableRow> accounts = (List<AccountTableRow>)DataProvider.Data;
                    if (accounts.Count == 1)
                    {
                        if (accounts[0].Account.assetBalances.Count > 1)
                        {
                            isMultiAsset = true;
                        }
                        else
                        {
                            isMultiAsset = false;
                        }
                    }
                    else
                    {
                        isMultiAsset = false;
                    }
                }
                else
                {
                    isMultiAsset = false;
                }
                #endregion settings
                #region clear items
                string selectedAsset = "";

                if (isMultiAsset)
                {
                    assetComboBox.Visible = true;
                    assetComboBox.Items.Clear();

                    // The balances are copied into a new list before sorting, and they are sorted
                    // by asset name using string.CompareTo, which is culture-sensitive.
                    List<AssetBalance> assetBalances = new List<AssetBalance>(((List<AccountTableRow>)DataProvider.Data)[0].Account.GetAssetBalances());
                    assetBalances.Sort(delegate(AssetBalance a, AssetBalance b)
                    {
                        return a.Asset.Name.CompareTo(b.Asset.Name);
                    });

                    #region populate
                    foreach (AssetBalance assetBalance in assetBalances)
                    {
                        assetComboBox.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(assetBalance.Asset.Name, assetBalance.Asset.Name));
                    }
                    #endregion populate
                    // set default asset to the base currency, or to the first element if there is no cache
                    selectedAsset = AppContext2.AppContext.CurrentUser().FunctionAccess != null && AppContext2.AppContext.CurrentUser().FunctionAccess.DCache != null ? AppContext2.AppContext.CurrentUser().FunctionAccess.DCache.BaseCurrency : assetBalances[0].Asset.Name;
                }
                else
                {
                    assetComboBox.Visible = false;
                }
                #endregion clear items

                // When the combo is hidden, selectedAsset is still the empty name at this point.
                // If the lookup returns null, the setter keeps the first row's current asset.
                SelectedAsset = AppContext2.AppContext.CurrentUser().FunctionAccess.DCache.GetAsset(selectedAsset);

                // The toolbar follows ShowToolBar only when it has a selector or an asset combo to
                // show. The combo sits at x 141 next to the selector, or at the left edge when it
                // is on its own.
                if (isMultiAsset || userSelector != null)
                {
                    toolbarPanel.Visible = ShowToolBar;
                    NeedsRelayout = true;
                    // WinForms lays out docked controls from the back of the z-order forward, so
                    // sending the toolbar to the back lets this top strip take its height before
                    // the Fill table gets the rest.
                    toolbarPanel.SendToBack();
                    if (userSelector != null)
                        assetComboBox.Location = new Point(141, 5);
                    else
                        assetComboBox.Location = new Point(0, 5);
                }
                else
                {
                    // In this branch the toolbar's visibility is left as it was; only the layout
                    // is refreshed.
                    NeedsRelayout = true;
                    toolbarPanel.SendToBack();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown, so the finally block still resets the flag
                // and refreshes the table.
                com.TalnoNor.Trading.util.Utils.LogException(e);
            }
            finally
            {
                isUpdatingAssets = false;
                RefreshTable();
            }
        }
        public Asset SelectedAsset
        {
            get
            {
                // The displayed asset is taken from the first row. It is null when Data is not a
                // row list or the list is empty.
                List<AccountTableRow> accounts = (DataProvider.Data as List<AccountTableRow>);
                if (accounts != null && accounts.Count > 0)
                {
                    return accounts[0].AssetBalance.Asset;
                }
                return null;
            }
            set
            {
                // A null value keeps the first row's current asset. Only SECURITIES accounts
                // switch their balance; other rows keep theirs. A securities account with no
                // balance for that asset name also keeps its current one.
                Asset asset = value;
                List<AccountTableRow> accounts = (DataProvider.Data as List<AccountTableRow>);
                if (accounts != null && accounts.Count > 0)
                {
                    // if new asset is not specified keep old one
                    #region if account type is security account, set assetBalance respecting display asset
                    if (asset == null)
                    {
                        asset = accounts[0].AssetBalance.Asset;
                    }
                    foreach (AccountTableRow account in accounts)
                    {
                        if (account.Account.AccountType == AccountType.SECURITIES)
                        {
                            AssetBalance assetBalance = asset != null && account.Account.AccountType == AccountType.SECURITIES
                                ? account.Account.GetAssetBalanceByName(asset.Name) ?? account.AssetBalance
                                : account.AssetBalance;
                            // Both AssetBalance and Asset are updated together, so the row's
                            // balance and asset stay consistent.
                            account.AssetBalance = assetBalance;
                            account.Asset = assetBalance.Asset;
                        }
                    }
                    #endregion if account type is security account, set assetBalance respecting display asset
                }
                // The combo is synchronised under isUpdatingAssets so that its
                // SelectedIndexChanged handler does not call back into this setter. If the asset's
                // name is not in the list, the first item is selected instead.
                if (assetComboBox != null && assetComboBox.Items.Count > 0)
                {
                    isUpdatingAssets = true;
                    string assetName = asset != null ? asset.Name : null;
                    Ui2.ComboHelper.SelectItem(assetComboBox, assetName);

                    if (assetComboBox.SelectedIndex == -1)
                    {
                        assetComboBox.SelectedIndex = 0;
                        assetName = ((com.TalnoNor.Trading.util.Utils.ComboItem)assetComboBox.SelectedItem).value.ToString();
                    }
                    isUpdatingAssets = false;
                }
                // The table is refreshed even when there are no rows or the combo is empty.
                RefreshTable();
            }
        }
        /// <summary>
        /// Keeps at most one risk subscription. The old handler is removed before the new one is
        /// added, so repeated calls for the same account do not stack handlers. Passing null, as
        /// destroy does, just detaches.
        /// </summary>
        void SubscribeAccountRisks(Account account)
        {
            if (riskAccount != null)
            {
                riskAccount.UpdateAssetExternalRisks -= OnAssetExternalRisksUpdated;
            }

            riskAccount = account;
            if (riskAccount != null)
            {
                riskAccount.UpdateAssetExternalRisks += OnAssetExternalRisksUpdated;
            }
        }
        #endregion account linking

        /// <summary>
        /// initializes the VerticalPanelDataProvider with a strongly typed provider
        /// </summary>
        public override void InitializeDataProvider()
        {
            // Creates the provider and wires its callbacks. This panel supplies the fixed items,
            // value lookup, key list, disposal and dynamic items.
            DataProvider = new VerticalPanelDataProvider2(Settings);
            // On a provider with no items yet, BuildColumnItems finds no saved configuration and
            // falls back to IsVisibleColumnKey for visibility.
            DataProvider.Items = BuildColumnItems(DataProvider, Settings);
            DataProvider.ValueGetter = GetFormattedValue;
            DataProvider.KeysGetter = GetPropertyKeys;
            DataProvider.ItemsDisposer = DisposeItems;
            DataProvider.DynamicItemsGetter = GetDynamicItems;
            // Records the ext-risk access at build time, so that ReInitialize can tell whether it
            // has changed since.
            showExtRisk = IsExtRiskEnabled;
        }
        /// <summary>
        /// create items of left box
        /// </summary>
        public static List<VerticalPanelDataProviderItem> BuildColumnItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            // A temporary row built only from the settings supplies the column count and column
            // parameters. Existing items are matched by Id, which is the column index as text, so
            // their visibility and colours carry over when the list is rebuilt. A column marked
            // Hidden is never visible, whatever was saved.
            List<VerticalPanelDataProviderItem> verticalPanelDataProviderItems = new List<VerticalPanelDataProviderItem>();

            AccountTableRow dummy = new AccountTableRow(sett);
            for (int i = 0; i < dummy.ColumnCount(); i++)
            {
                // The old item is looked up with a linear Find for each column, and there is no
                // lookup at all when the provider has no items.
                var existingConfigProp = VerticalPanelDataProvider.Items == null || VerticalPanelDataProvider.Items.Count == 0 ? null : VerticalPanelDataProvider.Items.Find(m => m.Id == i.ToString());

                ColumnParams hdata = dummy.GetColumnParams(i);

                var departmentName = GetGroupKey(hdata.LocalizationKey, sett);
                if (VerticalPanelDataProvider.Data is List<Account>)
                {
                    if (((List<Account>)VerticalPanelDataProvider.Data).Count > 1)
                    {
                        if (departmentName == "panel.accountDetails.Groups.4.RiskManagement")
                        {
                            continue;
                        }
                    }
                }
                // Columns in the Info group are dropped entirely, so only columns whose
                // localization key is listed in GetGroupKey become fixed rows.
                if (departmentName == "panel.accountDetails.Groups.5.Info"
                    || departmentName == "property.panel.accountDetails.Groups.6.Info")
                {
                    continue;
                }

                // The Id is the column index as text, which is the same form GetValue parses back
                // into an integer.
                verticalPanelDataProviderItems.Add(new VerticalPanelDataProviderItem()
                {
                    id = i.ToString(),
                    Hidden = hdata.Hidden,
                    visible =
                    !hdata.Hidden
                    && (existingConfigProp == null
                        ? IsVisibleColumnKey(i.ToString())
                        : existingConfigProp.visible),
                    localizationKey = hdata.LocalizationKey,
                    tooltipKey = com.TalnoNor.Trading.util.Utils.GetTooltipKey(hdata.LocalizationKey),
                    Group = departmentName,
                    SortIndex = GetColumnSortOrder(i),
                    ValueBackColor = existingConfigProp == null ? Color.Empty : existingConfigProp.ValueBackColor,
                    ValueForeColor = existingConfigProp == null ? Color.Empty : existingConfigProp.ValueForeColor,
                    HeaderBackColor = existingConfigProp == null ? Color.Empty : existingConfigProp.HeaderBackColor,
                    HeaderForeColor = existingConfigProp == null ? Color.Empty : existingConfigProp.HeaderForeColor
                });
            }
            // The temporary row is disposed once all column parameters have been read.
            dummy.Dispose();
            dummy = null;
            // The items are ordered by the positions from GetColumnSortOrder, not by column index.
            verticalPanelDataProviderItems.Sort(delegate (VerticalPanelDataProviderItem a, VerticalPanelDataProviderItem b)
            {
                return a.SortIndex.CompareTo(b.SortIndex);
            });
            return verticalPanelDataProviderItems;
        }
        /// <summary>
        /// create items of right box
        /// </summary>
        public List<VerticalPanelDataProviderItem> GetDynamicItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            // Passes the panel's own accountDynamicProperties, so saved overrides are applied and
            // newly built items are recorded there.
            return BuildAccountProperties(VerticalPanelDataProvider, sett, accountDynamicProperties);
        }
        /// <summary>
        /// create items of right box
        /// </summary>
        public static List<VerticalPanelDataProviderItem> BuildAccountProperties(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            // With no dictionary, items keep the defaults sent by the API and nothing is recorded.
            return BuildAccountProperties(VerticalPanelDataProvider, sett, null);
        }
        /// <summary>
        /// create items of right box
        /// </summary>
        public static List<VerticalPanelDataProviderItem> BuildAccountProperties(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, Dictionary<string, VerticalPanelDataProviderItem> accountDinamicProperties)
        {
            List<VerticalPanelDataProviderItem> verticalPanelDataProviderItems = new List<VerticalPanelDataProviderItem>();

            // Dynamic rows exist only for a single-row list. The method returns null when Data is
            // not a row list, when it holds several rows, and when the one row has no account.
            var acc = VerticalPanelDataProvider.Data as List<AccountTableRow>;
            if (acc == null)
            {
                return null;
            }

            if (acc.Count == 1)
            {
                #region 1 acc
                var account = acc[0].Account;
                if (account == null)
                {
                    return null;
                }
                // Account items are added before asset items, but the sort at the end decides the
                // final order.
                foreach (IAdditionalInfo i in account.AccountAdditionalInfo.Values)
                {
                    VerticalPanelDataProviderItem vp = CreateDynamicItem(i, accountDinamicProperties);
                    if (vp != null)
                    {
                        verticalPanelDataProviderItems.Add(vp);
                    }
                }

                if (acc[0].AssetBalance?.AssetAdditionalInfo != null)
                {
                    foreach (IAdditionalInfo i in acc[0].AssetBalance?.AssetAdditionalInfo.Values)
                    {
                        VerticalPanelDataProviderItem vp = CreateDynamicItem(i, accountDinamicProperties);
                        if (vp != null)
                        {
                            verticalPanelDataProviderItems.Add(vp);
                        }
                    }
                }
                #endregion 1 acc
            }
            else
            {
                return null;
            }

            // Sorting is by the API-provided SortIndex. List.Sort is not stable, so items with
            // equal indexes may come out in any order.
            verticalPanelDataProviderItems.Sort(delegate (VerticalPanelDataProviderItem a, VerticalPanelDataProviderItem b)
            {
                return a.SortIndex.CompareTo(b.SortIndex);
            });

            return verticalPanelDataProviderItems;
        }
        static VerticalPanelDataProviderItem CreateDynamicItem(IAdditionalInfo accountAdditionalInfoItem, Dictionary<string, VerticalPanelDataProviderItem> accountDinamicProperties)
        {
            // Only items that apply to Account or AccountAndAsset become rows. Every other
            // applyingTo value returns null and is skipped by the callers.
            if (accountAdditionalInfoItem.applyingTo == AdditionalInfoType.AccountAndAsset
                || accountAdditionalInfoItem.applyingTo == AdditionalInfoType.Account)
            {
                AdditionalInfoItem info = (AdditionalInfoItem)accountAdditionalInfoItem;
                VerticalPanelDataProviderItem newProp = new VerticalPanelDataProviderItem()
                {
                    Group = info.GroupInfo,
                    SortIndex = info.SortIndex,
                    LocalizationKey = info.NameKey,
                    Id = info.APIKey,
                    tooltipKey = info.ToolTipKey,
                    visible = info.Visible
                };

                // Saved settings stored under the same APIKey override the API defaults through
                // Apply. The new item then replaces the stored one, so the dictionary ends up
                // holding the items from the latest build.
                VerticalPanelDataProviderItem existingConfigProp = null;
                if (accountDinamicProperties != null)
                {
                    if (accountDinamicProperties.TryGetValue(info.APIKey, out existingConfigProp))
                    {
                        newProp.Apply(existingConfigProp);
                    }
                    accountDinamicProperties[info.APIKey] = newProp;
                }
                return newProp;
            }

            return null;
        }
        /// <summary>
        /// Returns right value depending from key
        /// </summary>
        static object GetValue(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, bool needFormat)
        {
            // A numeric key is read from the row as a column; any other key is looked up as an
            // additional-info API key. One row gives that row's value. Several rows give either a
            // combined percentage for columns 14, 15 and 60, or a type-based sum for any other
            // column. Any exception is logged and the method returns an empty string.
            try
            {
                List<AccountTableRow> accountItemList = VerticalPanelDataProvider.Data as List<AccountTableRow>;
                var getByPosition = true;

                // A key that parses as an integer is treated as a fixed column index.
                if (!int.TryParse(key, out int columnIndex))
                {
                    getByPosition = false;
                }

                #region single account
                if (accountItemList != null && accountItemList.Count == 1)
                {
                    var accountItem = accountItemList[0];

                    object label = null;
                    if (getByPosition)
                    {
                        // The formatted path takes the column label text from the row and ignores
                        // the label it passes out.
                        return needFormat ? accountItem.getColumnLabel(columnIndex, out label) : accountItem.getValue(columnIndex);
                    }
                    else
                    {
                        IAdditionalInfo accountAdditionalInfoItem = FindAdditionalInfo(key, accountItem);
                        if (accountAdditionalInfoItem != null)
                        {
                            // The formatted value is printed against the row's asset balance. The
                            // raw value is the item's stored Value. If the key is in neither
                            // dictionary, execution falls through to the empty-string return.
                            return needFormat ? accountAdditionalInfoItem.ValueToPrint(accountItem.AssetBalance) : (object)((AdditionalInfoItem)accountAdditionalInfoItem).Value;
                        }
                    }
                }
                #endregion single account
                #region several accounts
                else if (accountItemList != null && accountItemList.Count > 0)
                {
                    // These three columns are percentages, so adding them up across accounts would
                    // be meaningless. Instead they are rebuilt from cross-price totals.
                    if (columnIndex == 15 || columnIndex == 14 || columnIndex == 60)
                    {
                        double maxPositionQtyValueForAllAccounts = 0;

                        double totalMaintMarginForPositionCrossPrice = 0;
                        double totalBalancePlusAllRisksCrossPrice = 0;

                        foreach (var accountItem in accountItemList)
                        {
                            // Null rows and rows without an account are left out of these totals.
                            if (accountItem != null && accountItem.Account != null)
                            {
                                maxPositionQtyValueForAllAccounts += accountItem.Account.CurrentBalanceCrossPrice;
                                totalMaintMarginForPositionCrossPrice += accountItem.AssetBalance.MaintMarginForPositionCrossPrice;
                                // Each account adds its balance plus all risks, minus what its
                                // asset balance has blocked for orders.
                                totalBalancePlusAllRisksCrossPrice += accountItem.Account.BalancePlusAllRisksCrossPrice - accountItem.AssetBalance.BlockedForOrdersCrossPrice;
                            }
                        }

                        if (columnIndex == 14)
                        {
                            double totalMaxPositionQtyAbsoluteValue = 0;

                            for (int i = 0; i < accountItemList.Count; i++)
                            {
                                // The value must be a boxed double. Unboxing any other type throws
                                // InvalidCastException, which the outer catch turns into an empty
                                // result.
                                totalMaxPositionQtyAbsoluteValue += (double)accountItemList[i].getValue(42/*MaxPositionsQtyAbsoluteValue*/);
                            }

                            // Percent of summed absolute limits over summed current balances. For
                            // example, limits 50 and 150 against balances 1000 and 3000 give 200 /
                            // 4000 * 100 = 5. A zero balance total
                            // yields 0 here.
                            var value = maxPositionQtyValueForAllAccounts != 0 ? totalMaxPositionQtyAbsoluteValue / maxPositionQtyValueForAllAccounts * 100 : 0;

                            // The formatted form adds " %" after the number; the raw form is the
                            // bare double.
                            return needFormat ? com.TalnoNor.Trading.util.Utils.GetFormatter().FormatDouble(value) + " %" : (object)value;
                        }
                        else if (columnIndex == 15)
                        {
                            double maxPositionQtyValueForAllAccountsAfterApplyingMarginRequirement = 0;

                            // Maintenance margin as a share of the adjusted balance, capped at
                            // 100. For example, margins totalling 300 against 1200 give 25, while
                            // 1500 against 1000 is capped at 100. The value stays 0 when the
                            // denominator total is 0.
                            if (totalBalancePlusAllRisksCrossPrice != 0)
                                maxPositionQtyValueForAllAccountsAfterApplyingMarginRequirement = Math.Min(totalMaintMarginForPositionCrossPrice * 100 / totalBalancePlusAllRisksCrossPrice, 100);

                            return needFormat ? com.TalnoNor.Trading.util.Utils.GetFormatter().FormatDouble(maxPositionQtyValueForAllAccountsAfterApplyingMarginRequirement) + " %" : (object)maxPositionQtyValueForAllAccountsAfterApplyingMarginRequirement;
                        }
                        else if (columnIndex == 60)
                        {
                            double totalMaxDailyLossAbsoluteValue = 0;

                            for (int i = 0; i < accountItemList.Count; i++)
                            {
                                totalMaxDailyLossAbsoluteValue += (double)accountItemList[i].getValue(59/*MaxDailyLossAbsoluteValue*/);
                            }

                            // Same ratio as column 14 but over the daily loss limits in column 59,
                            // again yielding 0 for a zero balance total.
                            var value = maxPositionQtyValueForAllAccounts != 0 ? totalMaxDailyLossAbsoluteValue / maxPositionQtyValueForAllAccounts * 100 : 0;

                            return needFormat ? com.TalnoNor.Trading.util.Utils.GetFormatter().FormatDouble(value) + " %" : (object)value;
                        }
                    }

                    // The data type is taken from the first row and assumed to hold for every row.
                    QuickTableComparingType dataType = accountItemList.Count > 0 ? accountItemList[0].GetDataType(columnIndex) : QuickTableComparingType.String;

                    double sum = 0;

                    // Unboxing casts must match the boxed type exactly, which is why each numeric
                    // type has its own loop. Any other type, such as a string column, leaves the
                    // sum at 0.
                    switch (dataType)
                    {
                        case QuickTableComparingType.Double:
                            {
                                for (int i = 0; i < accountItemList.Count; i++)
                                {
                                    sum += (double)accountItemList[i].getValue(columnIndex);
                                }
                            }
                            break;
                        case QuickTableComparingType.Integer:
                            {
                                for (int i = 0; i < accountItemList.Count; i++)
                                {
                                    sum += (int)accountItemList[i].getValue(columnIndex);
                                }
                            }
                            break;
                        case QuickTableComparingType.Long:
                            {
                                for (int i = 0; i < accountItemList.Count; i++)
                                {
                                    sum += (long)accountItemList[i].getValue(columnIndex);
                                }
                            }
                            break;
                    }

                    // The first row formats the total, so each column keeps its own display
                    // format.
                    if (accountItemList.Count > 0)
                        return accountItemList[0].FormatTotal(sum, columnIndex);
                    else
                        return com.TalnoNor.Trading.util.Utils.GetFormatter().FormatDouble(sum);
                }
                #endregion several accounts
            }
            catch (Exception err)
            {
                com.TalnoNor.Trading.util.Utils.LogException(err);
            }

            // Reached when a single row has no additional info for the key, or after an exception
            // was logged.
            return "";
        }
        static IAdditionalInfo FindAdditionalInfo(string key, AccountTableRow assetItem)
        {
            // Account-level info is checked before asset-level info, and null is returned if
            // neither has the key. The row itself must not be null.
            IAdditionalInfo accountAdditionalInfoItem = null;

            #region if item is not null and contains key in AccountAdditionalInfo
            if (assetItem.Account?.AccountAdditionalInfo != null)
            {
                assetItem.Account.AccountAdditionalInfo.TryGetValue(key, out accountAdditionalInfoItem);
            }
            #endregion if item is not null and contains key in AccountAdditionalInfo
            if (accountAdditionalInfoItem == null)
            {
                #region if item is not null and contains key in AssetAdditionalInfo
                if (assetItem.AssetBalance?.AssetAdditionalInfo != null)
                {
                    assetItem.AssetBalance.AssetAdditionalInfo.TryGetValue(key, out accountAdditionalInfoItem);
                }
                #endregion if item is not null and contains key in AssetAdditionalInfo
            }
            return accountAdditionalInfoItem;
        }

        /// <summary>
        /// Returns required info for tables going to right side
        /// </summary>
        public static List<string> GetPropertyKeys(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            // Lists the keys of the rows the provider shows, in order. For a single row these are
            // its visible column indexes, followed by the API keys of its account-level additional
            // info. Otherwise, including an empty list or non-row data, a fixed list of numeric
            // columns is built from a temporary row, because GetValue can only add up numeric
            // types across accounts.
            List<AccountTableRow> acc = VerticalPanelDataProvider.Data as List<AccountTableRow>;

            if (acc != null && acc.Count == 1)
            {
                #region 1 acc
                if (acc[0].Account == null)
                {
                    return null;
                }

                Account account = acc[0].Account;

                List<string> columns = new List<string>();

                // The column indexes become text keys, matching the Ids that BuildColumnItems
                // assigns.
                var columnNeededToBeShowned = GetVisibleColumnIndexes(acc[0]);
                foreach (int id in columnNeededToBeShowned)
                {
                    columns.Add(id.ToString());
                }

                #region if info blocks needed
                if (account != null && account.AccountAdditionalInfo != null)
                {
                    foreach (IAdditionalInfo i in account.AccountAdditionalInfo.Values)
                    {
                        // The same applyingTo rule as CreateDynamicItem, so every key listed here
                        // has a matching dynamic item.
                        if (i.applyingTo == AdditionalInfoType.AccountAndAsset
                            || i.applyingTo == AdditionalInfoType.Account)
                        {
                            columns.Add(((AdditionalInfoItem)i).APIKey);
                        }
                    }
                }

                if (acc[0].AssetBalance != null && acc[0].AssetBalance.AssetAdditionalInfo != null)
                {
                    foreach (IAdditionalInfo i in acc[0].AssetBalance.AssetAdditionalInfo.Values)
                    {
                        if (i.applyingTo == AdditionalInfoType.AccountAndAsset
                            || i.applyingTo == AdditionalInfoType.Account)
                        {
                            columns.Add(((AdditionalInfoItem)i).APIKey);
                        }
                    }
                }
                #endregion if info blocks needed

                return columns;
                #endregion 1 acc
            }
            else
            {
                // The temporary row is built from the settings alone and supplies the column count
                // and data types.
                AccountTableRow dummy = new AccountTableRow(sett);
                {
                    #region 2+ accs
                    List<string> columns = new List<string>();

                    for (int i = 0; i < dummy.ColumnCount(); i++)
                    {
                        if (i == 52)
                        {
                            var val = dummy.getValue(i);
                            if (val is int)
                            {
                                int valInt = (int)val;
                                if (valInt < 0)
                                    continue;
                            }
                        }
                        // The column ranges and individual columns below are always left out of
                        // the multi-account view.
                        if (i >= 16
                            && i <= 19)
                            continue;
                        if (i == 37
                            || (i >= 39 && i <= 40))
                            continue;
                        if (i >= 47
                            && i <= 57)
                            continue;
                        switch (i)
                        {
                            case 63:
                                continue;
                            case 67:
                                continue;
                            case 69:
                                continue;
                        }

                        if (i == 12 || i == 13 || i == 44)
                            continue;

                        QuickTableComparingType dataType = dummy.GetDataType(i);
                        // String columns are skipped because GetValue would only produce a total
                        // of 0 for them.
                        if (dataType == QuickTableComparingType.STRING_FOR_CONVERTING || dataType == QuickTableComparingType.String)
                            continue;

                        columns.Add(i.ToString());
                    }
                    // The temporary row is disposed before the key list is returned.
                    dummy.Dispose();
                    dummy = null;
                    return columns;
                    #endregion 2+ accs
                }
            }
        }
        /// <summary>
        /// Get column indexes to display depending from user settings
        /// </summary>
        public static List<int> GetVisibleColumnIndexes(AccountTableRow assetItem, bool hideInfoBlock = false)
        {
            // Starts from the row's non-hidden columns, then leaves out limit-style columns whose
            // current value is -1 (and, for some of them, 0), as well as columns that depend on
            // account settings. A null row gives an empty list. The result keeps ascending column
            // order.
            List<int> visibilityModeList = new List<int>();

            if (assetItem != null)
            {
                for (int columnIdx = 0; columnIdx < assetItem.ColumnCount(); columnIdx++)
                {
                    if (!assetItem.GetColumnParams(columnIdx).Hidden)
                    {
                        // In the range 48 to 57, columns 50 and 55 are excluded from this value
                        // test because they are checked against account fields further down.
                        if (columnIdx >= 48 && columnIdx <= 57
                            && columnIdx != 55 && columnIdx != 50)
                        {
                            object value = assetItem.getValue(columnIdx);
                            if (value is double && ((double)value == 0.0 || (double)value == -1.0))
                                continue;
                            if (value is int && ((int)value == 0 || (int)value == -1))
                                continue;
                        }

                        if (columnIdx == 86 || columnIdx == 87 || columnIdx == 88)
                        {
                            // These columns are unboxed as double, so any other stored type throws
                            // InvalidCastException. This method has no catch, so the exception
                            // reaches the caller.
                            if ((double)assetItem.getValue(columnIdx) == -1.0)
                                continue;
                        }

                        if (columnIdx == 55)
                        {
                            // MaxOrderCapital is nullable, and both a missing value and -1 hide
                            // the column.
                            if (!assetItem.Account.MaxOrderCapital.HasValue)
                                continue;
                            if (assetItem.Account.MaxOrderCapital.Value == -1.0)
                                continue;
                        }

                        if (columnIdx == 50 && assetItem.Account.MaxDailyLossLimit == -1.0)
                            continue;

                        // Column 68 is shown only for SECURITIES accounts.
                        if (columnIdx == 68 && assetItem.Account.AccountType != AccountType.SECURITIES)
                            continue;

                        if (columnIdx == 85 && (double)assetItem.getValue(columnIdx) == -1.0)
                            continue;
                        // Callers that pass true also drop this fixed set of columns; the default
                        // is to keep them.
                        if (hideInfoBlock)
                        {
                            if (columnIdx == 1)
                                continue;
                            if (columnIdx == 25)
                                continue;
                            if (columnIdx == 26)
                                continue;
                            if (columnIdx == 27)
                                continue;
                            if (columnIdx == 28)
                                continue;
                            if (columnIdx == 41)
                                continue;
                            if (columnIdx == 63)
                                continue;
                            if (columnIdx == 65)
                                continue;
                            switch (columnIdx)
                            {
                                case 64:
                                    continue;
                                case 67:
                                    continue;
                                case 69:
                                    continue;
                            }
                        }

                        if (columnIdx == 89 && assetItem.Account.MaxDailyLossLimit == -1)
                        {
                            continue;
                        }

                        if (columnIdx == 86 && assetItem.Account.TrailingDrawdownLevel == -1)
                        {
                            continue;
                        }

                        if ((columnIdx == 88 || columnIdx == 90) && assetItem.Account.MaxWeeklyLossLimit == -1)
                        {
                            continue;
                        }

                        if ((columnIdx == 94 || columnIdx == 95) && assetItem.Account.MaxUrealizedLossLimit == -1)
                        {
                            continue;
                        }

                        if (columnIdx == 96)
                        {
                            var val = assetItem.getValue(columnIdx);

                            // A null value or any negative value hides column 96.
                            if (val == null || (double)val < 0)
                            {
                                continue;
                            }
                        }

                        if ((columnIdx == 97 || columnIdx == 98 || columnIdx == 99) && (double)assetItem.getValue(columnIdx) == 0.0)
                            continue;
                        // Column 100 holds a string and is hidden when that string is empty or
                        // null.
                        if (columnIdx == 100 && string.IsNullOrEmpty((string)assetItem.getValue(columnIdx)))
                            continue;
                        if (columnIdx == 101 && (int)assetItem.getValue(columnIdx) == -1)
                            continue;

                        if (columnIdx == 103 && (!assetItem.Account.MaxDrawDownLevel.HasValue || assetItem.Account.MaxDrawDownLevel.Value == -1.0))
                        {
                            continue;
                        }

                        // Column 105 is hidden for accounts with more than one asset balance.
                        if (columnIdx == 105 && assetItem.Account.assetBalances.Count > 1)
                        {
                            continue;
                        }

                        if (columnIdx == 113 && (double)assetItem.getValue(columnIdx) < 0)
                            continue;

                        visibilityModeList.Add(columnIdx);
                    }
                }
            }
            return visibilityModeList;
        }
        public static List<string> GetVisibleColumnKeys(AccountTableRow assetItem, bool hideInfoBlock = false)
        {
            // Collects the localization keys of the visible columns, followed by the raw
            // dictionary keys of visible account-level additional info. The result therefore mixes
            // two kinds of key. The row must not be null, since its Account is read directly.
            List<string> localizationKeys = new List<string>();

            foreach (var columnIndex in GetVisibleColumnIndexes(assetItem, hideInfoBlock))
            {
                var localizationKey = assetItem.GetColumnParams(columnIndex).LocalizationKey;
                if (!string.IsNullOrEmpty(localizationKey))
                {
                    localizationKeys.Add(localizationKey);
                }
            }

            if (assetItem.Account?.AccountAdditionalInfo != null)
            {
                // The loop iterates over a snapshot of the keys and reads each entry by key.
                var accountInfoKeys = new List<string>(assetItem.Account.AccountAdditionalInfo.Keys);
                foreach (var accountAdditionalInfoKey in accountInfoKeys)
                {
                    IAdditionalInfo accountAdditionalInfoItem = assetItem.Account.AccountAdditionalInfo[accountAdditionalInfoKey];
                    // Unlike CreateDynamicItem, which tests for equality, this test uses HasFlag
                    // on applyingTo and also requires the item to be Visible.
                    if (((AdditionalInfoItem)accountAdditionalInfoItem).Visible && accountAdditionalInfoItem.applyingTo.HasFlag(AdditionalInfoType.Account)
                        && !string.IsNullOrEmpty(accountAdditionalInfoKey))
                    {
                        localizationKeys.Add(accountAdditionalInfoKey);
                    }
                }
            }
            if (assetItem.AssetBalance?.AssetAdditionalInfo != null)
            {
                var assetInfoKeys = new List<string>(assetItem.AssetBalance.AssetAdditionalInfo.Keys);
                foreach (var assetAdditionalInfoKey in assetInfoKeys)
                {
                    IAdditionalInfo accountAdditionalInfoItem = assetItem.AssetBalance.AssetAdditionalInfo[assetAdditionalInfoKey];
                    if (((AdditionalInfoItem)accountAdditionalInfoItem).Visible && accountAdditionalInfoItem.applyingTo.HasFlag(AdditionalInfoType.Account)
                        && !string.IsNullOrEmpty(assetAdditionalInfoKey))
                    {
                        localizationKeys.Add(assetAdditionalInfoKey);
                    }
                }
            }

            return localizationKeys;
        }
        public static void DisposeItems(VerticalPanelDataProvider2 VerticalPanelDataProvider)
        {
            // Assigned as the provider's ItemsDisposer. Each row is disposed and the same list
            // instance is then emptied, so anything still holding a reference to it sees no rows.
            List<AccountTableRow> accountItems = VerticalPanelDataProvider.Data as List<AccountTableRow>;
            if (accountItems != null)
            {
                for (int i = 0; i < accountItems.Count; i++)
                {
                    accountItems[i].Dispose();
                }
                accountItems.Clear();
            }
        }

        public override Dictionary<string, RowPropertyClass> WrapperRows
        {
            get
            {
                // Dynamic items with a non-empty key and group are merged into the base rows under
                // their Id, replacing any base entry with the same Id.
                var wraProps = base.WrapperRows;
                foreach (KeyValuePair<string, VerticalPanelDataProviderItem> column in accountDynamicProperties)
                {
                    if (!string.IsNullOrEmpty(column.Key))
                    {
                        var val = column.Value;
                        if (!string.IsNullOrEmpty(val.Group))
                        {
                            wraProps[val.Id] = val;
                        }
                    }
                }
                return wraProps;
            }
            set
            {
                // Incoming row properties are applied to the matching dynamic items, matched by
                // dictionary key, before the base setter receives the whole set.
                foreach (KeyValuePair<string, VerticalPanelDataProviderItem> pair in accountDynamicProperties)
                {
                    RowPropertyClass rpc = null;
                    if (value.TryGetValue(pair.Key, out rpc))
                    {
                        ApplyRowProperties(rpc, pair.Value);
                    }
                }
                base.WrapperRows = value;
            }
        }

        public override Account getAccount()
        {
            #region account row cache provider
            // With a selector, the account comes from the selected login. This gives null when
            // that login is not a cached account, for example when a group is selected.
            if (userSelector != null)
            {
                return AppContext2.AppContext.CurrentUser().FunctionAccess.GetAll().GetAccount(userSelector.SelectedLogins);
            }
            #endregion account row cache provider
            #region account details under address book panel
            // Without a selector, the first displayed row's account is used, or null when nothing
            // is shown.
            List<AccountTableRow> accs = DataProvider.Data as List<AccountTableRow>;
            if (accs != null && accs.Count > 0)
            {
                return accs[0].Account;
            }
            #endregion account details under address book panel

            return null;
        }

        public override string GetLinkingAccount()
        {
            // Returns the account's text form, or null when there is no account.
            return getAccount()?.ToString();
        }

        protected override void OnConnectToCore()
        {
            // The handlers are attached before the base connect and detached in
            // OnDisconnectFromCore in the same pairs. Without feature flags, no handlers are
            // attached.
            if (FeatureFlags != null)
            {
                #region events
                FeatureFlags.FunctionAccess.GetAll().AddAccountAddedHandler(OnAccountChanged);
                FeatureFlags.FunctionAccess.GetAll().AddAccountUpdatedHandler(OnAccountChanged);
                #endregion events
            }

            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            if (FeatureFlags != null)
            {
                #region events
                FeatureFlags.FunctionAccess.GetAll().RemoveAccountAddedHandler(OnAccountChanged);
                FeatureFlags.FunctionAccess.GetAll().RemoveAccountUpdatedHandler(OnAccountChanged);
                #endregion events
            }

            base.OnDisconnectFromCore();
        }

        /// <summary>
        /// Reinitializes data
        /// </summary>
        public override void ReInitialize()
        {
            // When called off the UI thread, the work is queued with BeginInvoke and the caller
            // returns at once without waiting for the rebuild.
            if (InvokeRequired)
            {
                BeginInvoke(new ActionCallback(ReInitialize)); //since this executes in the caller thread, we need to call it asynchronously
                return;
            }

            base.ReInitialize();

            #region refresh visibilty of TypeOfRiskCalculation row
            bool showTypeOfRiskCalculationCol = IsExtRiskEnabled;

            // The fixed items are rebuilt only when ext-risk access has changed. The current items
            // serve as the saved configuration, so the user's visibility and colours survive the
            // rebuild.
            if (showExtRisk != showTypeOfRiskCalculationCol)
            {
                DataProvider.Items = BuildColumnItems(DataProvider, Settings);
                showExtRisk = showTypeOfRiskCalculationCol;
            }
            #endregion
            DataProvider.Refresh(DataProvider, Settings);
            if (infoBlocks != null && FeatureFlags != null)
            {
                // Info blocks are shown only when the PHONEDEALER function check and the
                // USERSADMIN access check both pass.
                infoBlocksContainer.Visible = infoBlocks.IsAllowed = FeatureFlags.FunctionAccess.CheckAccessFunction("FUNCTION_PHONEDEALER")
                    && FeatureFlags.FunctionAccess.AccessEnabled("FUNCTION_USERSADMIN");
                infoBlocksContainer.SendToBack();
            }
            #region account linking
            // In multi-account mode the selector is created once and reused on later calls; only
            // the visibility of it and the link button is reapplied.
            if (FeatureFlags != null && FeatureFlags.FunctionAccess.GetAll().IsMultiAccount())
            {
                if (userSelector == null)
                {
                    #region create combo box
                    userSelector = new UserSelector(FeatureFlags.FunctionAccess);
                    userSelector.UseCompactMode = true;
                    userSelector.Size = new Size(150, 25);
                    userSelector.Location = new Point(3, 5);
                    userSelector.Lookup.AllowEmpty = false;
                    userSelector.LookupBox.ShowAllItem = false;
                    userSelector.UserChanged += UserSelector_UserChanged;
                    userSelector.UpdateTooltip();
                    toolbarPanel.Controls.Add(userSelector);
                    // now populate it
                    userSelector.PopulateUsers(com.TalnoNor.Trading.util.Utils.DefaultAccount, true);

                    #region add it to accountLinking
                    // The linked lookups are reset so that only this selector's lookup box takes
                    // part in linking.
                    LinkedLookups.Clear();
                    LinkedLookups.Add(userSelector.LookupBox);
                    #endregion add it to accountLinking
                    #endregion create combo box
                }
                linkButton.Visible = true;
                userSelector.Visible = true;
            }
            else
            {
                if (userSelector != null)
                {
                    if (Controls.Contains(userSelector))
                    {
                        Controls.Remove(userSelector);
                    }
                    // The change handler is detached before Dispose, so a disposed selector cannot
                    // call back into the panel.
                    userSelector.UserChanged -= UserSelector_UserChanged;
                    userSelector.Dispose();
                    userSelector = null;
                }
                linkButton.Visible = false;
            }
            #endregion
            // Assets are repopulated last, so the toolbar layout reflects whether a selector now
            // exists.
            PopulateAssets();
        }

        /// <summary>
        /// Links panel to another user if this panel listens this user.
        /// </summary>
        public override void AccountLinking_In(string account, ApplicationPanel app = null)
        {
            // Incoming account links are ignored in single-account mode, where there is no
            // selector to move.
            if (userSelector != null)
            {
                userSelector.SetAccount(account);
            }
        }

        /// <summary>
        /// Localizes every word on the panel
        /// </summary>
        public override void Localize()
        {
            // Nothing beyond the base step happens until jbInit has created the table.
            base.Localize();
            if (SelectionState == null)
            {
                return;
            }

            if (userSelector != null)
            {
                userSelector.UpdateTooltip();
            }
            if (infoBlocks != null)
            {
                infoBlocks.Localize();
            }
            if (linkButton != null)
            {
                linkButton.Tooltip = Localizer.Localize("panel.AccountDetailsPanel.LinkButton.Tooltip");
            }
        }

        /// <summary>
        /// this is where the panel layout takes place
        /// </summary>
        public override void jbInit()
        {
            #region toolbar
            // The toolbar is docked at the top. The asset combo stays hidden until PopulateAssets
            // decides a second asset is needed, and the link button starts in the shared linking
            // state.
            this.toolbarPanel = new Panel();
            this.toolbarPanel.Height = 35;
            this.toolbarPanel.Padding = new Padding(1, 5, 1, 5);
            this.toolbarPanel.Dock = DockStyle.Top;
            this.Controls.Add(this.toolbarPanel);
            // combobox
            this.assetComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.assetComboBox.Size = new Size(100, 25);
            this.assetComboBox.Location = new Point(141, 5);
            this.assetComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            this.assetComboBox.AutoComplete = true;
            this.assetComboBox.Visible = false;
            this.assetComboBox.SelectedIndexChanged += new EventHandler(AssetComboBox_SelectedIndexChanged);
            this.toolbarPanel.Controls.Add(this.assetComboBox);

            // account linking button
            linkButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton()
            {
                Name = "accountLinkButton",
                Dock = DockStyle.Right,
                Size = new Size(25, 25),
                AdvancedButtonStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.SINGLE,
                ImageAlign = System.Drawing.ContentAlignment.MiddleCenter,
                GroupLocation = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonGroupLocation.END,
                AutoCheckOnClick = true,
                TabStop = false,
                Checked = AccountLinkingEnabled
            };
            linkButton.CheckedChanged += new System.EventHandler(LinkButton_CheckedChanged);
            this.toolbarPanel.Controls.Add(linkButton);
            #endregion toolbar

            // now the table
            SelectionState = new QuickTable2();
            // The table is created with an AccountDetailsRow template, and its rows are what
            // FindPairItems scans.
            SelectionState.Initialize(new AccountDetailsRow(),
                this);

            #region enable options
            SelectionState.AllowSorting = true;
            SelectionState.AllowGrouping = true;
            SelectionState.AllowFiltering = false;
            SelectionState.ShowGroups = true;
            SelectionState.AllowColumnResize = true;
            SelectionState.FullRowSelect = true;
            SelectionState.AutoRefresh = true;
            SelectionState.HeaderVisible = false;
            SelectionState.ShowGridLines = false;
            SelectionState.AllowColumnReorder = false;
            SelectionState.ShowRowHeaders = false;
            SelectionState.MultiSelect = false;
            SelectionState.AllowEdit = false;
            #endregion enable options

            #region set columns
            SelectionState.ColumnCount = 2;
            SelectionState.SortedColumnIndex = 3;
            #endregion set columns

            SelectionState.AllowTotal = false;
            SelectionState.GroupsExpanded = true;
            SelectionState.KeepSelection = true;
            SelectionState.GroupMode = GridGroupMode.VERTICAL;
            // Group values are localization keys, such as those from GetGroupKey or GroupInfo, and
            // are translated when headers are drawn.
            SelectionState.GroupFormatting += FormatGroupName;

            #region info blocks
            infoBlocksContainer = new AppSettings.AdvancedPanel();
            infoBlocksContainer.Dock = DockStyle.Bottom;
            infoBlocksContainer.Height = 27;
            infoBlocksContainer.Padding = new Padding(0, 1, 0, 0);
            Controls.Add(infoBlocksContainer);
            // Sending the strip to the back lets it dock at the bottom before the Fill table is
            // laid out.
            infoBlocksContainer.SendToBack();

            infoBlocks = new OrderEntry.InfoBlocksPanel();
            infoBlocks.Dock = DockStyle.Fill;
            infoBlocksContainer.Controls.Add(infoBlocks);

            // This uses the same access rule as ReInitialize, applied here at build time.
            if (FeatureFlags != null)
            {
                infoBlocksContainer.Visible = infoBlocks.IsAllowed = FeatureFlags.FunctionAccess.CheckAccessFunction("FUNCTION_PHONEDEALER")
                    && FeatureFlags.FunctionAccess.AccessEnabled("FUNCTION_USERSADMIN");
            }
            #endregion


            BuildPopupMenu(false);
            //RESIZING
            ResizePanel(410, 450);

            CenterOnOwner();
            SelectionState.Dock = DockStyle.Fill;
            // The table is added last with Fill docking and takes whatever space the two strips
            // leave.
            Controls.Add(SelectionState);
            ProcessHotkeysMenu();

            HelpTopic = "accountsPanel.helpIndex";
            ThemeChanged();
        }

        string FormatGroupName(string groupValue)
        {
            // Translates using the panel's own language setting rather than a global one.
            return Localizer.Localize(groupValue, Settings.Language);
        }

        void AssetComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changes made in code under isUpdatingAssets are ignored. A user's pick is resolved
            // to an asset by name and applied through the SelectedAsset setter.
            if (!isUpdatingAssets)
            {
                if (assetComboBox.SelectedItem is com.TalnoNor.Trading.util.Utils.ComboItem && ((com.TalnoNor.Trading.util.Utils.ComboItem)assetComboBox.SelectedItem).value is string)
                {
                    SelectedAsset = AppContext2.AppContext.CurrentUser().FunctionAccess.DCache.GetAsset(((com.TalnoNor.Trading.util.Utils.ComboItem)assetComboBox.SelectedItem).value as string);
                }
            }
        }

        void LinkButton_CheckedChanged(object sender, EventArgs e)
        {
            #region reset if not checked
            // Unchecking first broadcasts "All" to linked panels, before the shared flag is
            // cleared.
            if (!linkButton.Checked)
            {
                AccountLinking_Out("All");
            }
            #endregion reset if not checked
            #region start or stop linking
            AccountLinkingEnabled = linkButton.Checked;
            // Once linking is switched on, the current account is broadcast immediately.
            if (AccountLinkingEnabled)
            {
                AccountLinking_Out(GetLinkingAccount()?.ToString());
            }
            #endregion start or stop linking

            // Every linked panel is refreshed, including those in other workspaces, and focus then
            // goes back to the table.
            RefreshAccountLinkHandlers();
            SelectionState.Focus();
        }
        internal static void RefreshAccountLinkHandlers()
        {
            // Collects the panels of every workspace plus the external panels, then refreshes only
            // those reporting IsAccountLinked.
            List<ApplicationPanel> allAccountLinkingEnabledPanels = new List<ApplicationPanel>();

            foreach (RssManagement.Workspace pgs in RssManagement.WorkspaceRegistry.Current2.Workspaces)
            {
                #region find all, tab pages
                foreach (ApplicationPanel p in pgs.ApplicationPanels)
                {
                    allAccountLinkingEnabledPanels.Add(p);
                }
                #endregion find all, tab pages
            }
            #region find all external panels
            allAccountLinkingEnabledPanels.AddRange(NetTrader.MainFormBase.ExternalPanels);
            #endregion find all external panels

            for (int i = 0; i < allAccountLinkingEnabledPanels.Count; i++)
            {
                if (allAccountLinkingEnabledPanels[i].IsAccountLinked)
                {
                    ApplicationPanel.RefreshOnMenuEvent(allAccountLinkingEnabledPanels[i], null);
                }
            }
        }

        public override void ThemeChanged()
        {
            // Each child is re-themed only if it exists, because the selector is created lazily
            // and the other controls only after jbInit.
            base.ThemeChanged();
            if (userSelector != null)
            {
                userSelector.ThemeChanged();
            }
            if (infoBlocks != null)
            {
                infoBlocks.ThemeChanged();
            }
            #region buttons
            if (infoBlocksContainer != null)
            {
                infoBlocksContainer.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            }
            if (linkButton != null)
            {
                var linkingButtonImage0 = ThemeManager.Current2().ThemePalette.GetBitmap("components.window_header.16_16_account_unchecked.png", false);
                var linkingButtonImage1 = ThemeManager.Current2().ThemePalette.GetBitmap("components.window_header.16_16_account_checked.png", false);
                // The first three image slots get the unchecked icon and the next two get the
                // checked icon.
                linkButton.ApplyImages(linkingButtonImage0
                    , linkingButtonImage0
                    , linkingButtonImage0
                    , linkingButtonImage1
                    , linkingButtonImage1
                    , null
                    , false);
                var backgroundButtonImage0 = ThemeManager.Current2().ThemePalette.Window_BackgroundColorBrush;
                linkButton.ApplyCustomBackgroundStyle(backgroundButtonImage0
                    , ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundHoverBrush
                    , backgroundButtonImage0
                    , backgroundButtonImage0
                    , ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundHoverBrush);
            }
            #endregion buttons
        }

        public override string PanelHeader
        {
            get
            {
                // The header is localized on every read, so a language change is picked up the
                // next time it is read.
                return Localizer.Localize("panel.AccountDetailsPanel");
            }
        }

        /// <summary>
        /// Overridden the populate() for updating own displayed module info instead of doing by timer.
        /// </summary>
        public override void populate()
        {
            // Runs the base step first and stops unless the panel is Running.
            base.populate();
            if (CurrentState != PanelState.Running)
                return;

            #region account linking
            if (userSelector != null)
            {
                // Refreshes the selector's list while keeping the current login selected.
                userSelector.PopulateUsers(userSelector.SelectedLogins, true);//Refresh accounts on already connected panels
            }
            if (infoBlocks != null)
            {
                infoBlocks.Populate();
            }
            // An account restored from the saved layout takes precedence over the shared pending
            // key. Both are cleared after use, so each is applied only once.
            string account = !string.IsNullOrEmpty(savedAccount) ? savedAccount : PendingAccountKey;
            if (!string.IsNullOrEmpty(account))
            {
                SelectAccountItem(account);
                PendingAccountKey = savedAccount = null;
            }
            #endregion account linking
            #region if there is no account linking and single account panel, then populate this panel using current account
            // In single-account mode, the rows are rebuilt from the cache user on every populate.
            if (userSelector == null
                && FeatureFlags != null
                && FeatureFlags.FunctionAccess.DCache != null
                && FeatureFlags.FunctionAccess.DCache.User != null
                )
            {
                #region if account has a default balance
                // The user's Account is read without a null check, so it is assumed to be present
                // whenever User is not null.
                if (FeatureFlags.FunctionAccess.DCache.User.Account.assetBalanceDefault != null)
                {
                    DataProvider.Data = new List<AccountTableRow>(new AccountTableRow[]{
                    new AccountTableRow(FeatureFlags.FunctionAccess.DCache.User.Account, FeatureFlags.GetSettings(), FeatureFlags.FunctionAccess.DCache.User.Account.assetBalanceDefault, FeatureFlags.FunctionAccess.DCache.User.Account.assetBalanceDefault.Asset)
                });
                }
                #endregion if account has a default balance
                PopulateAssets();
            }
            #endregion if there is no account linking and single account panel, then populate this panel using current account
            // The risk subscription is reattached to the current account on every call;
            // SubscribeAccountRisks removes the old handler first, so handlers do not stack.
            SubscribeAccountRisks(getAccount());
        }

        /// <summary>
        /// Overridden the toString() method to return 'ACCOUNTDETAILSPANEL' and to be possible to identify the panel using it as name for it
        /// </summary>
        /// <returns>'ACCOUNTDETAILSPANEL'</returns>
        public override string ToString()
        {
            return "ACCOUNTDETAILSPANEL";
        }

        /// <summary>
        /// Release the resources, the panel has been allocated!
        /// Is called when user undocks the panel.
        /// </summary>
        public override void destroy()
        {
            // Detaches the selector handler and the risk subscription, and destroys the info
            // blocks before the base releases the panel.
            if (userSelector != null)
            {
                userSelector.UserChanged -= UserSelector_UserChanged;
            }
            SubscribeAccountRisks(null);

            if (infoBlocks != null)
            {
                infoBlocks.Destroy();
                infoBlocks = null;
            }

            base.destroy();
        }

        /// <summary>
        /// the properties of the panel that could be saved
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                // The sort settings are removed from the saved properties, and each dynamic item
                // is serialized under its Id with the hidden marker.
                ArrayList oReturn = base.Properties;
                DynProperty.RemoveProperty(oReturn, "property.AutoSort");
                DynProperty.RemoveProperty(oReturn, "sortLocked");

                foreach (VerticalPanelDataProviderItem vppi in accountDynamicProperties.Values)
                {
                    string columnIdx = vppi.Id;
                    // The dictionary is indexed by the item's Id. This works because
                    // CreateDynamicItem stores each item under its APIKey and also sets Id to that
                    // APIKey.
                    oReturn.Add(new DynProperty(columnIdx, ObjectSerializer.Serialize(accountDynamicProperties[columnIdx]), 3, "property.hidden"));
                }
                #region account linking
                if (userSelector != null)
                {
                    // The selected lookup item is saved so that callBack and populate can restore
                    // the selection when the layout is loaded.
                    oReturn.Add(new DynProperty("selectedAccount", userSelector.Lookup.SelectedItem, 3, "property.hidden"));
                }
                #endregion account linking

                return oReturn;
            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Parsing Save properties when load Layout
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            // Only Ids already in the dictionary are restored, so items must have been built
            // before this runs for their saved layout to load.
            base.callBack(properties);

            // The loop walks a copy of the values, so the assignments inside it never touch the
            // collection being enumerated.
            foreach (VerticalPanelDataProviderItem vppi in new List<VerticalPanelDataProviderItem>(accountDynamicProperties.Values))
            {
                string columnIdx = vppi.Id;
                DynProperty val = DynProperty.FindProperty(properties, columnIdx);
                if (val != null)
                {
                    // A value that does not deserialize to the item type is stored as null,
                    // because of the as-cast.
                    accountDynamicProperties[columnIdx] = ObjectSerializer.Deserialize(val.Value.ToString()) as VerticalPanelDataProviderItem;
                }
            }

            #region account linking
            DynProperty selectedAccountProperty = DynProperty.FindProperty(properties, "selectedAccount");
            if (selectedAccountProperty != null) //settings saved somewhere
            {
                // Kept until the next populate, where it takes precedence over the shared pending
                // key.
                savedAccount = selectedAccountProperty.Value.ToString();
            }
            #endregion
        }

        /// <summary>
        /// Methond that shows a pop-up window with available columns one can show/hide
        /// </summary>
        public override void show_Popup(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The designer's components are disposed only on the explicit disposing path, before
            // the base cleanup.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
    }
}
