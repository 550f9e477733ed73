/*
 * Shows the details of one or more trading accounts as a vertical grid of named values grouped
 * into sections, with an optional account selector, an asset combo box and an account-linking
 * button. A row list of AccountRow objects stored in the provider anyj is the shared state:
 * LoadSelectedAccountItems and populate fill it, populateToolBar and SelectedAsset pick which
 * asset balance each row shows, and GetValue answers each cell from it. With one row, cells come
 * straight from that row, plus dynamic fields, buying power items, risk-plan limits and volume
 * limits. With several rows, numeric columns are summed and three margin columns become aggregate
 * percentages. Cache events only set needUpdateValues, and UpdateIfNeeded later turns that flag
 * into a ReInitialize on the UI thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using Accounts;
using AccountLookup;
using AccountColumns;
using AccountSelection;
using AccountServices;
using AccountValues = OrderTypes.AccountValues;
using App.MutualClosing;
using Controls2;
using Core2;
using FormActivation;
using Instruments2;
using MarketDepth;
using OrderEntry2;
using QuickTableControls;
using Resources;
using RssManagement;
using Screens;
using ApplicationHost = Charting.UserSession;
using IValueProvider = OrderEntry2.AccountDetailsProvider;
using ComboBoxHelper = Bindings2.ComboBoxHelper;
using ThemeImageScale = App.Runtime.ScaleMode;
using PropertySerializer = Charting.JsonFallbackParser;
using AccountAdditionalInfoItem = OrderTypes.ValueInfoItem;
using AccountsGroupItem = OrderTypes.MamAccountSettings;
using DockPanel = TalnoNor.Workspaces.Workspace;
using StyledPanel = AdvancedControls.AdvancedPanel;
// A column's rule is the rule's name (Accounts.ColumnRuleMap gives it, RulesSet.IsColumnAllowed reads it).
using ColumnRule = System.String;

namespace App.Panels {
    using AccountGroup = OrderTypes.AccountGroup;

    [ScreenName("AccountDetailsPanel")]
    public partial class AccountDetailsPanel : VerticalApplicationPanel, IValueProvider {
        /// <summary>
        /// Type code stamped on saved property entries that hold a dynamic item's settings;
        /// callBack checks it to choose between rebuilding from an ArrayList and deserializing a
        /// string.
        /// </summary>
        private const int ComplexPropertyType = 221;
        /// <summary>
        /// Type code of the saved "selectedAccount" property entry written by Properties.
        /// </summary>
        private const int AccountPropertyType = 3;

        /// <summary>
        /// Raised at the end of OnSelectedAccountChanged, after rows, toolbar, linking and the
        /// phone-deal control have all been updated for the new selection.
        /// </summary>
        public event RefreshHandler SelectedUserChanged;

        /// <summary>
        /// Static, so one linking state is shared by every instance of this panel; the link button
        /// of each instance is synced to it in populate.
        /// </summary>
        private static bool isLinkingEnable;
        /// <summary>
        /// Static login waiting to be selected; populate uses it only when no login was restored
        /// from saved properties, and clears it after selecting.
        /// </summary>
        private static string lastLinkingUser;

        /// <summary>
        /// Top toolbar strip that hosts the asset combo box; its visibility follows ShowToolBar.
        /// </summary>
        private Panel panel3;
        /// <summary>
        /// Created in ReInitialize only while the session has several accounts, and disposed and
        /// set to null otherwise, so every use checks it for null first.
        /// </summary>
        private UserSelector selectAccount;
        private AdvancedComboBox toolStripComboBoxAsset;
        private AdvancedButton linkButton;
        private AccountPhoneDealCheckControl panelLink;
        private StyledPanel accountInfoBar;
        /// <summary>
        /// True only when there is exactly one row and its account holds more than one asset
        /// balance; populateToolBar recomputes it on each call.
        /// </summary>
        private bool isShowComboBoxData;
        /// <summary>
        /// Value of IsAccountsInfoBlockVisible when the item list was last built; ReInitialize
        /// compares it with the current value to decide whether to rebuild AllItems.
        /// </summary>
        private bool isAccountsInfoBlockVisible;
        /// <summary>
        /// The account whose OnReinitializeAssetBalance event this panel is subscribed to;
        /// UpdateAccountCurrenciesAndItems moves that subscription whenever the account changes.
        /// </summary>
        private com.TalnoNor.Trading.cache.Account mAccount;
        /// <summary>
        /// Dirty flag set by cache event handlers, which may run off the UI thread; UpdateIfNeeded
        /// clears it and runs ReInitialize.
        /// </summary>
        private bool needUpdateValues;
        /// <summary>
        /// Latest grid item per dynamic-field API key, holding the user's display settings;
        /// Properties saves these entries and callBack restores them.
        /// </summary>
        private Dictionary<string, VerticalPanelDataProviderItem> accountDinamicProperties = new Dictionary<string, VerticalPanelDataProviderItem>();
        /// <summary>
        /// Filled only through the out parameter of LoadSelectedAccountItems, which always sets it
        /// to null.
        /// </summary>
        private AccountGroup mCurrentAccountGroupAccount;
        /// <summary>
        /// Guard raised while code fills or selects items in the asset combo box, so
        /// AssetComboBox_SelectedIndexChanged ignores those programmatic changes.
        /// </summary>
        private bool isPopulateToolBar;
        /// <summary>
        /// Login restored by callBack from saved properties; populate selects it and then clears
        /// it.
        /// </summary>
        private string mAccountLoginSelected;
        private IContainer components;

        /// <summary>
        /// Setting the property writes the base value and copies the same value to panel3.Visible
        /// in one assignment chain, so the strip never disagrees with the flag.
        /// </summary>
        public override bool ShowToolBar{get => base.ShowToolBar;set{panel3.Visible = base.ShowToolBar = value;}}
        #region Public methods

        /// <summary>
        /// Read again on every access, so it reflects the current user's "FUNCTION_EXT_RISK"
        /// permission at that moment rather than a cached answer.
        /// </summary>
        private bool IsAccountsInfoBlockVisible => global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_EXT_RISK", global::Charting.UserSession.Current.DCache.GetUsers().GetCurrentUser());

        /// <summary>
        /// Setter is internal; ToggleLinkButton_CheckedChanged writes it, and every instance reads
        /// the same static value.
        /// </summary>
        public static bool IsAccountLinking {
            get {
                return isLinkingEnable;
            }

            internal set {
                isLinkingEnable = value;
            }
        }
        public static string PendingAccountLogin {
            get {
                return lastLinkingUser;
            }

            internal set {
                lastLinkingUser = value;
            }
        }

        /// <summary>
        /// Direct pass-through to the link button, so setting it raises the button's CheckedChanged
        /// handler just as a click would.
        /// </summary>
        public bool IsLinkChecked {
            get {
                return linkButton.Checked;
            }

            set {
                linkButton.Checked = value;
            }
        }


        /// <summary>
        /// Picks three rows for a compact left/center/right display by header key. It scans the
        /// table once, noting the first three rows whose keys the localizer does not hide and any
        /// rows matching the requested keys, and stops early once all three keys are found. A
        /// requested key that is missing or hidden falls back along a chain: left takes the first
        /// visible row, center the second or else the first, right the third, second or first. With
        /// only one visible row, all three slots can end up as that row; with none, the unmatched
        /// slots are null.
        /// </summary>
        public (AccountDetailRow leftColumn, AccountDetailRow centerColumn, AccountDetailRow rightColumn) FindItemsByKeys(string leftItemKey, string centerItemKey, string rightItemKey)
        {
            AccountDetailRow firstVisibleColumn = null;
            AccountDetailRow secondVisibleColumn = null;
            AccountDetailRow thirdVisibleColumn = null;

            AccountDetailRow leftColumn = null;
            AccountDetailRow centerColumn = null;
            AccountDetailRow rightColumn = null;

            for (int i = 0; i < PositionStore.Rows.Count; i++)
            {
                // Rows whose item is not an AccountDetailRow are passed over for both the
                // visible-row tracking and the key matching.
                if (PositionStore.Rows[i].Item is AccountDetailRow column)
                {
                    bool isHidden = Localizer.IsHidden(column.NameKey);
                    // The else-if chain assigns each visible row to at most one of the three
                    // slots, in table order.
                    if (firstVisibleColumn == null && !isHidden)
                    {
                        firstVisibleColumn = column;
                    }
                    else if (secondVisibleColumn == null && !isHidden)
                    {
                        secondVisibleColumn = column;
                    }
                    else if (thirdVisibleColumn == null && !isHidden)
                    {
                        thirdVisibleColumn = column;
                    }

                    if (column.NameKey.Equals(leftItemKey))
                    {
                        leftColumn = column;
                    }
                    if (column.NameKey.Equals(centerItemKey))
                    {
                        centerColumn = column;
                    }
                    if (column.NameKey.Equals(rightItemKey))
                    {
                        rightColumn = column;
                    }
                }
                // The early exit can come before three visible rows have been seen, so the
                // fallbacks below use only the rows scanned so far.
                if (leftColumn != null && centerColumn != null && rightColumn != null)
                {
                    break;
                }
            }

            // A matched row is still replaced when its key is hidden by the localizer, so a hidden
            // value is never shown in a slot.
            if (leftColumn == null || Localizer.IsHidden(leftColumn.NameKey))
            {
                leftColumn = firstVisibleColumn;
            }

            if (centerColumn == null || Localizer.IsHidden(centerColumn.NameKey))
            {
                centerColumn = secondVisibleColumn ?? firstVisibleColumn;
            }
            if (rightColumn == null || Localizer.IsHidden(rightColumn.NameKey))
            {
                rightColumn = thirdVisibleColumn ?? secondVisibleColumn ?? firstVisibleColumn;
            }
            return (leftColumn, centerColumn, rightColumn);
        }




        /// <summary>
        /// The explicit interface members always read from the panel's own provider anyj rather
        /// than taking a provider from the caller.
        /// </summary>
        string IValueProvider.GetFormattedValue(string key) {
            return GetDisplayValue(key, anyj, null);
        }

        object IValueProvider.GetValue(string key) {
            return GetValue(key, anyj, false);
        }

        /// <summary>
        /// The provider and settings parameters match the delegate signature assigned in
        /// InitializeDataProvider, but the value is always taken from anyj; the result of GetValue
        /// is turned into text with ToString.
        /// </summary>
        public string GetDisplayValue(string key, VerticalPanelDataProvider2 provider = null, SessionSettings settings = null) {
            return GetValue(key, anyj, true).ToString();
        }

        /// <summary>
        /// Maps a column's header key to the localization key of the section it is grouped under.
        /// The keys are grouped as general balances, margin, account activity, today's results,
        /// risk management and plans, and any key not listed, including dynamic keys, falls into
        /// the Info group. CreateProviderItems drops every column in the Info group, so adding a
        /// key here can make a column appear in the grid.
        /// </summary>
        public static string GetHeaderGroup(string headerKey) {
            switch (headerKey) {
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
                case "panel.accounts.NegativeInterestRate":
                case "panel.accounts.Estimate value":
                case "panel.accounts.FreeCommission":
                case "panel.accounts.FixedIncomeValue": {
                        return "property.panel.accountDetails.Groups.1.General";
                    }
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
                case "panel.accounts.FixedIncomeOrdersReq":
                case "panel.accounts.stopOutPercent":
                case "panel.accounts.WarnMarginReq%":
                case "panel.accounts.FundsUsedPercent":
                case "panel.accounts.MarginDeficiency":
                case "panel.accounts.BlockedForStocks":
                case "panel.accounts.OptionPremiumReq":
                case "panel.accounts.FundsUsed":
                case "panel.accounts.CurMargin":
                case "panel.accounts.MinMargin":
                case "panel.accounts.Leverage":
                case "panel.accounts.marginWarnPercent":
                case "panel.accounts.MarginRequirement":
                case "panel.accounts.InitialMarginWithoutWaived":
                case "panel.accounts.BlockedForFixedIncome": {
                        return "property.panel.accountDetails.Groups.2.Margin";
                    }
                case "panel.accounts.TotalPositionsValue":
                case "panel.accounts.FundCapitalGain":
                case "panel.accounts.BlockedByPamm":
                case "panel.accounts.ProfitNet":
                case "panel.accounts.Positions":
                case "panel.accounts.CurrentFundCapital":
                case "panel.accounts.Profit":
                case "panel.accounts.Orders": {
                        return "property.panel.accountDetails.Groups.3.AccountActivity";
                    }
                case "panel.accounts.TodaySwaps":
                case "panel.accounts.BeginBalance":
                case "panel.accounts.TodayRebates":
                case "panel.accounts.TodayVolume":
                case "panel.accounts.TodayTrades":
                case "panel.accounts.TodayTurnover":
                case "panel.accounts.TodayFees":
                case "panel.accounts.GrossPNL": {
                        return "property.panel.accountDetails.Groups.4.TodayResults";
                    }
                case "panel.accounts.MaximumLot":
                case "panel.accounts.AllowTradingPrePost":
                case "panel.accounts.UnrealizedLossLimit":
                case "panel.accounts.MaxPositions":
                case "panel.accounts.VolumeLimit":
                case "panel.accounts.MaxOrdersPerDay":
                case "panel.accounts.MaxOrderCapital":
                case "panel.accounts.CurrentStatus":
                case "panel.accounts.TotalMaxPositionsQty":
                case "panel.accounts.MaxDailyProfit":
                case "panel.accounts.MaxOrderAmount":
                case "panel.accounts.MaxPendingOrders":
                case "panel.accounts.MaxWeekLostLimit":
                case "panel.accounts.MaxDrawdownLevel":
                case "panel.accounts.MaxDailyLossLimit":
                case "panel.accounts.LossLimitPerTrade":
                case "panel.accounts.DayTraderPatternProtection":
                case "panel.accounts.MaxPendingOrdersValue":
                case "panel.accounts.AllowOvernightTrading":
                case "panel.accounts.TrailingDrawdownLevel":
                case "panel.accounts.AvailableDayTrades":
                case "panel.accounts.MaxPositionQtyPerSymbol":
                case "panel.accounts.MaxRelativeDrawDownLevel":
                case "panel.accounts.EODTrailingDrawdownLevel":
                case "panel.accounts.MaxRelativeDailyLossLimit":
                case "panel.accounts.MaxPositionValuePerSymbol": {
                        return "property.panel.accountDetails.Groups.5.RiskManagement";
                    }
                case "panel.accounts.Spreads":
                case "panel.accounts.Murkups":
                case "panel.accounts.Commissions":
                case "panel.accounts.InsertOnBalance":
                case "panel.accounts.MarginAndRisks":
                case "panel.accounts.MarketDataCharging":
                case "panel.accounts.Swap": {
                        return "panel.accountDetails.Groups.55.Plans";
                    }
                default: {
                        return "property.panel.accountDetails.Groups.6.Info";
                    }
            }
        }

        /// <summary>
        /// Dynamic fields from the current asset balance's additional info carry their own group,
        /// which takes precedence; any other key, or a null row, goes through the fixed key table.
        /// </summary>
        public static string GetHeaderGroup(AccountRow assetBalanceItem, string headerKey)
        {
            if (assetBalanceItem?.currentAssetBalance.AssetAdditionalInfo != null && assetBalanceItem.currentAssetBalance.AssetAdditionalInfo.ContainsKey(headerKey))
            {
                return assetBalanceItem.currentAssetBalance.AssetAdditionalInfo[headerKey].GroupInfo;
            }

            return GetHeaderGroup(headerKey);
        }

        /// <summary>
        /// Gives each known column a fixed sort weight, and the provider items are ordered by it.
        /// Weights fall in bands such as 6–86, 205–293, 305–335, 405–435, 505–591, 605–635 and
        /// 705–785, and any id not listed gets 1000 so it sorts last. BuildProviderItems numbers
        /// risk-plan and volume-limit rows from 600 upward, so they land among the 6xx columns.
        /// </summary>
        public static int GetColumnSortIndex(int columnIndex) {
            switch ((AccountValueId)columnIndex) {
                case AccountValueId.CurrentBalance: { return 6; }
                case AccountValueId.BalancePlusAllRisks: { return 11; }
                case AccountValueId.CurrentMarginPercent: { return 16; }
                case AccountValueId.TotalPositionsValue: { return 21; }
                case AccountValueId.OpenBalance: { return 26; }
                case AccountValueId.BuyingPower: { return 31; }
                case AccountValueId.Balance: { return 41; }
                case AccountValueId.WithdrawalAvailable: { return 46; }
                case AccountValueId.OpenBalancePrevious: { return 47; }
                case AccountValueId.BalanceInSettlementCurrency: { return 48; }
                case AccountValueId.BeginBalance: { return 51; }
                case AccountValueId.Positions: { return 56; }
                case AccountValueId.Orders: { return 57; }
                case AccountValueId.TodayFeesTotal: { return 61; }
                case AccountValueId.MarginWarning: { return 71; }
                case AccountValueId.MarginStopOut: { return 76; }
                case AccountValueId.Leverage: { return 81; }
                case AccountValueId.MarginWarningLevel: { return 86; }
                case AccountValueId.AccountSpreads: { return 290; }
                case AccountValueId.CurrentMarginCrossPrice: { return 205; }
                case AccountValueId.CurrentMargin: { return 210; }
                case AccountValueId.MarginRequirementCrossPrice: { return 215; }
                case AccountValueId.MarginRequirement: { return 220; }
                case AccountValueId.AccountInsertOnBalanceId: { return 221; }
                case AccountValueId.StopOutValue: { return 225; }
                case AccountValueId.MarginAndRisks: { return 230; }
                case AccountValueId.AccountContractSuspended: { return 235; }
                case AccountValueId.AccountSwap: { return 240; }
                case AccountValueId.ServiceComment: { return 245; }
                case AccountValueId.ComNarrativeText9: { return 250; }
                case AccountValueId.ComNarrativeText11: { return 255; }
                case AccountValueId.ComNarrativeText3: { return 260; }
                case AccountValueId.ComNarrativeText4: { return 265; }
                case AccountValueId.AccountSwapGroup: { return 270; }
                case AccountValueId.AccountMarkupSwapPercent: { return 275; }
                case AccountValueId.ComBaseMarkupPercent: { return 280; }
                case AccountValueId.ComBaseMarkupPercent2: { return 281; }
                case AccountValueId.ComBaseSwapPercent: { return 282; }
                case AccountValueId.ComBaseSwapPercent2: { return 283; }
                case AccountValueId.flagComNarrativeText11: { return 284; }
                case AccountValueId.BaseMarkupCurrency2: { return 285; }
                case AccountValueId.BaseMarkupSum2: { return 286; }
                case AccountValueId.BaseSwapSum2: { return 287; }
                case AccountValueId.BaseSwapCurrency2: { return 288; }
                case AccountValueId.BaseSwapSum21: { return 289; }
                case AccountValueId.AccountMarkupSwapSum: { return 290; }
                case AccountValueId.AccountContractSuspendedReason: { return 291; }
                case AccountValueId.MarkUpOperationCur: { return 292; }
                case AccountValueId.SwapOperationCur: { return 293; }
                case AccountValueId.TodayFees: { return 305; }
                case AccountValueId.TodayCommissions: { return 310; }
                case AccountValueId.NetProfit: { return 315; }
                case AccountValueId.ProfitLine4: { return 320; }
                case AccountValueId.TodayVolume: { return 325; }
                case AccountValueId.TodayTurnover: { return 330; }
                case AccountValueId.TodayVolumeSum3: { return 335; }
                case AccountValueId.WaivedMargin: { return 405; }
                case AccountValueId.MarginWarnPercent: { return 410; }
                case AccountValueId.StopOutLevel: { return 415; }
                case AccountValueId.MarginInitialPercent: { return 420; }
                case AccountValueId.MarginMaintPercent: { return 425; }
                case AccountValueId.MarginDeficiency: { return 430; }
                case AccountValueId.MarginInitial: { return 435; }
                case AccountValueId.MaxPositions: { return 505; }
                case AccountValueId.MaxOrderAmount: { return 510; }
                case AccountValueId.MinAmount: { return 515; }
                case AccountValueId.MaxPendingOrders: { return 516; }
                case AccountValueId.MaxPendingOrdersValue: { return 517; }
                case AccountValueId.MinMargin: { return 518; }
                case AccountValueId.MaxDailyProfit: { return 519; }
                case AccountValueId.MaxDailyLossLimit: { return 520; }
                case AccountValueId.MaximumLot: { return 525; }
                case AccountValueId.OrderMinQty: { return 530; }
                case AccountValueId.Multiplicity: { return 535; }
                case AccountValueId.TransactionMinAmount: { return 540; }
                case AccountValueId.PositionMinQuantity: { return 545; }
                case AccountValueId.OrderMaxCashQuantity: { return 550; }
                case AccountValueId.MinInitialLot: { return 555; }
                case AccountValueId.MaxOrderCapital: { return 560; }
                case AccountValueId.VolumeLimitPerInstrumentType: { return 564; }
                case AccountValueId.MaxWeeklyLossLimit: { return 565; }
                case AccountValueId.MaxUnrealizedLossLimit: { return 570; }
                case AccountValueId.MaxDrawDownLevel: { return 575; }
                case AccountValueId.MaxRelativeDailyLossLimit: { return 580; }
                case AccountValueId.MaxRelativeDrawDownLevel: { return 582; }
                case AccountValueId.DayTraderPatternProtection: { return 585; }
                case AccountValueId.ProtectionExposureUtilizationValue: { return 590; }
                case AccountValueId.AvailableExposureUtilizationValue: { return 591; }
                case AccountValueId.Estimate: { return 605; }
                case AccountValueId.Withdrawals: { return 610; }
                case AccountValueId.GivenLeverage: { return 615; }
                case AccountValueId.CurBalance: { return 620; }
                case AccountValueId.AccountValue: { return 625; }
                case AccountValueId.StocksValue: { return 630; }
                case AccountValueId.OptionValue: { return 635; }
                case AccountValueId.CountryCode: { return 705; }
                case AccountValueId.CreditValue: { return 710; }
                case AccountValueId.InterestRate: { return 715; }
                case AccountValueId.BuyMarginRequired: { return 720; }
                case AccountValueId.BalanceSum2: { return 725; }
                case AccountValueId.CompleteMargin: { return 730; }
                case AccountValueId.Visibility: { return 735; }
                case AccountValueId.FreeCommission: { return 740; }
                case AccountValueId.BalancePlusAllRisksTotal: { return 745; }
                case AccountValueId.BalanceSum3: { return 750; }
                case AccountValueId.AvailableMargin: { return 755; }
                case AccountValueId.LockedBalance: { return 760; }
                case AccountValueId.FixedIncomeValue: { return 765; }
                case AccountValueId.UnsettledCash: { return 770; }
                case AccountValueId.AccumulatedEquity: { return 775; }
                case AccountValueId.AccountType: { return 780; }
                // These four ids share weight 785 and have no fixed order among themselves.
                case AccountValueId.Currency:
                case AccountValueId.RollForwardProfit:
                case AccountValueId.IncomingFunds:
                case AccountValueId.AccountCurrency: { return 785; }
                default: { return 1000; }
            }
        }

        /// <summary>
        /// Returns -1 for a null row. A key that the row resolves to a column index uses that
        /// column's weight; otherwise a matching dynamic field's own SortIndex is used. Keys found
        /// in neither place also get -1.
        /// </summary>
        public static int GetColumnSortIndex(AccountRow assetBalanceItem, string headerKey)
        {
            if (assetBalanceItem == null)
            {
                return -1;
            }

            int sortIndexArray = assetBalanceItem.GetColumnIndex(headerKey);
            if (sortIndexArray != -1)
            {
                return GetColumnSortIndex(sortIndexArray);
            }

            if (assetBalanceItem.currentAssetBalance?.AssetAdditionalInfo != null && assetBalanceItem.currentAssetBalance.AssetAdditionalInfo.TryGetValue(headerKey, out var item))
            {
                return item.SortIndex;
            }
            return -1;
        }

        /// <summary>
        /// Decides whether a fixed column is shown before the user has chosen visibility;
        /// CreateProviderItems uses it only when no earlier item with the same id exists.
        /// </summary>
        public static bool IsDefaultVisibleColumn(string key) {
            try {
                // Non-numeric keys, such as dynamic field API keys, make Convert.ToInt32 throw,
                // and the catch turns that into false.
                AccountValueId index = (AccountValueId)Convert.ToInt32(key);
                switch (index) {
                    case AccountValueId.AvailableMargin:
                    case AccountValueId.CompleteMargin:
                    case AccountValueId.CurrentBalance:
                    case AccountValueId.ProfitLine4:
                    case AccountValueId.NetProfit:
                    case AccountValueId.BalancePlusAllRisks:
                    case AccountValueId.FreeCommission:
                    case AccountValueId.TodayTurnover:
                    case AccountValueId.TodayVolume:
                    case AccountValueId.ComNarrativeText3:
                    case AccountValueId.ComNarrativeText4:
                    case AccountValueId.StopOutValue:
                    case AccountValueId.BuyingPower:
                    case AccountValueId.BeginBalance:
                    case AccountValueId.WaivedMargin:
                    case AccountValueId.StopOutLevel:
                    case AccountValueId.MarginWarnPercent:
                    case AccountValueId.MarginInitialPercent:
                    case AccountValueId.TotalPositionsValue:
                    case AccountValueId.MarginRequirementCrossPrice:
                    case AccountValueId.ComNarrativeText11:
                    case AccountValueId.AccountSwapGroup:
                    case AccountValueId.AccountMarkupSwapPercent:
                    case AccountValueId.AccountCurrency:
                    case AccountValueId.MaxPositions:
                    case AccountValueId.MaxOrderAmount:
                    case AccountValueId.MinAmount:
                    case AccountValueId.MaxOrdersPerDay:
                    case AccountValueId.MaximumLot:
                    case AccountValueId.OrderMinQty:
                    case AccountValueId.Multiplicity:
                    case AccountValueId.TransactionMinAmount:
                    case AccountValueId.PositionMinQuantity:
                    case AccountValueId.OrderMaxCashQuantity:
                    case AccountValueId.AccountContractSuspended:
                    case AccountValueId.MinInitialLot:
                    case AccountValueId.BalancePlusAllRisksTotal:
                    case AccountValueId.MarginInitial:
                    case AccountValueId.MaxOrderCapital:
                    case AccountValueId.MaxWeeklyLossLimit:
                    case AccountValueId.MaxUnrealizedLossLimit:
                    case AccountValueId.MaxDrawDownLevel:
                    case AccountValueId.AccountType:
                    case AccountValueId.VolumeLimitPerInstrumentType: {
                            return true;
                        }
                    default: {
                            return false;
                        }
                }
            }
            catch {
                return false;
            }
        }

        #endregion Public methods

        #region Initialization


        /// <summary>
        /// Rebuilds the provider's row list from the selection, with one AccountRow per account on
        /// its default asset balance. When the selection is the "all accounts" lookup, every cached
        /// account is used; other selections use each selected account. An empty or null selection
        /// uses only the first cached account. Accounts without a default balance, and rows whose
        /// GetCurrentAccount is null, are left out. Value is always replaced, so an empty result
        /// clears the grid.
        /// </summary>
        public static void LoadSelectedAccountItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, ApplicationHost multiCache, List<com.TalnoNor.Trading.cache.Account> selectedAccs, out AccountGroup currentGroupAcc)
        {
            // The out parameter is always null on return; no branch assigns a group.
            currentGroupAcc = null;

            var info = new List<AccountRow>();

            if (selectedAccs != null && selectedAccs.Count > 0)
            {
                if (com.TalnoNor.Trading.cache.Account.IsAllLookupAccount(selectedAccs))
                {
                    // The cached account list is iterated by index with a null check on each
                    // entry, whereas the explicit-selection branch assumes non-null accounts.
                    var accList = multiCache.GetAccountCache().GetAccounts();
                    for (int i = 0; i < accList.Count; i++)
                    {
                        var acc = accList[i];
                        if (acc != null && acc.assetBalanceDefault != null)
                        {
                            var assetBalanceItem = new AccountRow(acc, sett, acc.assetBalanceDefault, acc.assetBalanceDefault.Asset);
                            if (assetBalanceItem != null && assetBalanceItem.GetCurrentAccount() != null)
                            {
                                info.Add(assetBalanceItem);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var acc in selectedAccs)
                    {
                        if (acc.assetBalanceDefault != null)
                        {
                            var assetBalanceItem = new AccountRow(acc,sett, acc.assetBalanceDefault, acc.assetBalanceDefault.Asset);
                            if (assetBalanceItem.GetCurrentAccount() != null)
                            {
                                info.Add(assetBalanceItem);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a selection only index 0 is taken, so a session with several accounts
                // but no selector still shows a single account.
                var accList = multiCache.GetAccountCache().GetAccounts();
                if (accList != null && accList.Count > 0 && accList[0] != null)
                {
                    var acc = accList[0];
                    if (acc != null && acc.assetBalanceDefault != null)
                    {
                        var assetBalanceItem = new AccountRow(acc, sett, acc.assetBalanceDefault, acc.assetBalanceDefault.Asset);
                        if (assetBalanceItem != null && assetBalanceItem.GetCurrentAccount() != null)
                        {
                            info.Add(assetBalanceItem);
                        }
                    }
                }
            }

            // The previous list is not disposed here; disposing old rows is left to
            // DisposeAssetItems, which the provider calls through ConfigureDelegate.
            VerticalPanelDataProvider.Value = info;
        }

        /// <summary>
        /// Вызывается при изменении аккаунта, по которому отображаются данные в панели
        /// </summary>
        /// <param name="sender">отправитель</param>
        /// <param name="acc">объект нового аккаунта</param>
        void OnCurrentAccountChanged(TradeHistory.DataCache2 sender, com.TalnoNor.Trading.cache.Account acc)
        {
            if (acc == null)
                return;
            // Only when several accounts exist but no selector has been created yet is a refresh
            // queued; the next ReInitialize then creates the selector. With a selector, account
            // changes arrive through OnSelectedAccountChanged instead.
            if (global::Charting.UserSession.Current.GetAccountCache().HasMultipleAccounts() && selectAccount == null)
            {
                needUpdateValues = true;
            }
        }

        /// <summary>
        ///Вызывается при изменении аккаута с которым работает панель
        /// </summary>
        /// <param name="account">объект аккаунта</param>
        void OnCashReinitialized(com.TalnoNor.Trading.cache.Account account) {
            // Compares references with the panel's current account, so a reinitialized cash record
            // of any other account is ignored.
            var tmpAccount = GetAccount();
            if (tmpAccount != null && tmpAccount == account) {
                needUpdateValues = true;
            }
        }

        /// <summary>
        /// Queues a refresh only when the changed plan is the very plan instance attached to the
        /// shown account, since risk-plan rows and limits depend on it.
        /// </summary>
        private void OnRiskPlanChanged(RiskPlan riskPlan) {
            var currentLinkedAcc = GetAccount();
            if (currentLinkedAcc != null && currentLinkedAcc.RiskPlan == riskPlan) {
                needUpdateValues = true;
            }
        }

        /// <summary>
        /// Selects the account with this login only if the selector's lookup contains it. An
        /// unknown login, or an account that is not in the list, falls back to the first lookup
        /// entry, and nothing changes when the lookup is empty or there is no selector.
        /// </summary>
        public void SelectAccountByLogin(string accItem)
        {
            if (accItem != null && selectAccount != null)
            {
                var acc = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(accItem);
                if (acc != null && selectAccount.AccountLookup.Items.Contains(acc))
                {
                    selectAccount.SelectedAccounts = acc.ToList();
                    return;
                }
                if (selectAccount.AccountLookup.Items.Count > 0)
                {
                    selectAccount.SelectedAccounts = ((com.TalnoNor.Trading.cache.Account)selectAccount.AccountLookup.Items[0]).ToList();
                }
            }
        }

        /// <summary>
        /// Builds one row per linked account of currentGroupAcc that has a default asset balance
        /// and stores the list in the provider. The accGroup and account parameters are not read,
        /// and currentGroupAcc must not be null because its Accounts are enumerated directly.
        /// </summary>
        public static void LoadGroupAccountItems(AccountGroup accGroup, string account, AccountGroup currentGroupAcc, VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            var overalInfo = new List<AccountRow>();
            foreach (AccountsGroupItem currentGroupAccount in currentGroupAcc.Accounts)
            {
                if (currentGroupAccount.LinkedAccount != null && currentGroupAccount.LinkedAccount.assetBalanceDefault != null)
                {
                    var assetBalanceItem = new AccountRow(currentGroupAccount.LinkedAccount, sett, currentGroupAccount.LinkedAccount.assetBalanceDefault, currentGroupAccount.LinkedAccount.assetBalanceDefault.Asset);
                    overalInfo.Add(assetBalanceItem);
                }
            }
            VerticalPanelDataProvider.Value = overalInfo;
        }

        /// <summary>
        /// The order matters: the event subscription moves to the new account, rows are rebuilt,
        /// and the toolbar is rebuilt, which also repopulates the table. Only then is the selection
        /// broadcast to linked panels, unless the selector is still filling itself. Last, the
        /// phone-deal control and SelectedUserChanged subscribers see the same final selection.
        /// </summary>
        private void OnSelectedAccountChanged(object sender, System.EventArgs e)
        {
            UpdateAccountCurrenciesAndItems(GetAccount());
            LoadSelectedAccountItems(anyj, mQuoteSettings, global::Charting.UserSession.Current, selectAccount.SelectedAccounts, out mCurrentAccountGroupAccount);
            populateToolBar();
            if (!selectAccount.IsPopulating && IsAccountLinking)
            {
                AccountLinking_Out(selectAccount.SelectedAccounts);
            }
            if (panelLink != null && panelLink.CheckVisible)
            {
                panelLink.Accounts = selectAccount.SelectedAccounts;
            }
            SelectedUserChanged?.Invoke();
        }

        /// <summary>
        /// A null SelectedAsset means no rows are loaded, so any asset change queues a refresh in
        /// that case.
        /// </summary>
        private void OnAssetBalanceReinitialized(Asset asset) {
            if (SelectedAsset == null || SelectedAsset == asset) {
                needUpdateValues = true;
            }
        }

        /// <summary>
        /// Decides whether the asset combo box is shown, fills it with the single row's asset names
        /// sorted alphabetically, and picks the initially selected asset. The combo box appears
        /// only for one row whose account has more than one asset balance. The finally block clears
        /// the population guard and repopulates the table even when an exception was shown, so the
        /// grid is never left half-built.
        /// </summary>
        private void populateToolBar()
        {
            try
            {
                // Raising the guard first keeps the combo box's SelectedIndexChanged from setting
                // SelectedAsset while the items are being rebuilt.
                isPopulateToolBar = true;
                isShowComboBoxData = false;
                if (anyj.Value is List<AccountRow>)
                {
                    List<AccountRow> assetBalanceItems = (List<AccountRow>)anyj.Value;
                    if (assetBalanceItems.Count == 1)
                    {
                        if (assetBalanceItems[0].GetCurrentAccount().assetBalances.Count > 1)
                        {
                            isShowComboBoxData = true;
                        }
                        else
                        {
                            isShowComboBoxData = false;
                        }
                    }
                    else
                    {
                        isShowComboBoxData = false;
                    }
                }
                else
                {
                    isShowComboBoxData = false;
                }

                string nameAsset = "";
                if (isShowComboBoxData)
                {
                    ShowToolBar = toolStripComboBoxAsset.Visible = true;
                    toolStripComboBoxAsset.Items.Clear();
                    List<AssetBalance> assetBalance = new List<AssetBalance>(((List<AccountRow>)anyj.Value)[0].GetCurrentAccount().GetAssetBalances());
                    // Sorting by name gives a stable, alphabetical combo box order no matter what
                    // order the account returns its balances in.
                    assetBalance.Sort((a, b) => a.Asset.Name.CompareTo(b.Asset.Name));
                    foreach (AssetBalance asset in assetBalance)
                    {
                        toolStripComboBoxAsset.Items.Add(new Utils.ComboItem(asset.Asset.Name, asset.Asset.Name));
                    }
                    // The session's base currency is preferred as the initial asset; the first
                    // sorted asset name is used only when the session or its data cache is
                    // unavailable.
                    nameAsset = global::Charting.UserSession.Current != null && global::Charting.UserSession.Current.DCache != null ? global::Charting.UserSession.Current.DCache.BaseCurrency : assetBalance[0].Asset.Name;
                }
                else
                {
                    ShowToolBar = toolStripComboBoxAsset.Visible = false;
                }

                // When the combo box is hidden, the lookup gets the empty name; if that yields
                // null, the SelectedAsset setter falls back to the first row's current asset.
                SelectedAsset = global::Charting.UserSession.Current.DCache.FindAssetByName(nameAsset);

                if (isShowComboBoxData || selectAccount != null)
                {
                    panel3.Visible = ShowToolBar;
                    LayoutChanged = true;
                    // SendToBack puts the strip at the back of the z-order, which WinForms docks
                    // first, so the top strip keeps its edge before the filled table takes the
                    // remaining space.
                    panel3.SendToBack();
                    if (selectAccount != null)
                    {
                        // The combo box offset differs by one pixel depending on whether the
                        // account selector is present.
                        toolStripComboBoxAsset.Location = new Point(3, 5);
                    }
                    else
                    {
                        toolStripComboBoxAsset.Location = new Point(0, 5);
                    }
                }
                else
                {
                    LayoutChanged = true;
                    panel3.SendToBack();
                }
            }
            catch (Exception e)
            {
                Utils.ShowException(e);
            }
            finally {
                isPopulateToolBar = false;
                PopulateTable();
            }
        }

        /// <summary>
        /// The getter reports the asset of the first row's current balance, or null when no rows
        /// are loaded. The setter moves each multi-asset row to the balance for the given asset,
        /// then updates the combo text and repopulates the table.
        /// </summary>
        public Asset SelectedAsset
        {
            get
            {
                List<AccountRow> assetBalanceItems = anyj.Value as List<AccountRow>;
                if ((assetBalanceItems != null) && (assetBalanceItems.Count >0))
                {
                    return assetBalanceItems[0].currentAssetBalance.Asset;
                }
                return null;
            }
            set
            {
                Asset asset = value;
                List<AccountRow> assetBalanceItems = anyj.Value as List<AccountRow>;
                if ((assetBalanceItems != null) && (assetBalanceItems.Count > 0))
                {
                    if (asset == null)
                    {
                        // A null asset means the first row's current asset, so rows are realigned
                        // to it rather than cleared.
                        asset = assetBalanceItems[0].currentAssetBalance.Asset;
                    }

                    foreach (AccountRow assetBalanceItem in assetBalanceItems)
                    {
                        // Only multi-asset accounts switch to another asset's balance. Other accounts
                        // keep their current balance.
                        if (assetBalanceItem.GetCurrentAccount().AccountType == AccountType.MultiAsset)
                        {
                            // GetAssetBalanceByName falling back to the current balance means an
                            // account that does not hold the asset keeps showing what it showed
                            // before. For example, choosing an asset with balances in two of three
                            // multi-asset rows moves those two and leaves the third unchanged.
                            AssetBalance assetBalance = asset != null && assetBalanceItem.GetCurrentAccount().AccountType == AccountType.MultiAsset ? assetBalanceItem.GetCurrentAccount().GetAssetBalanceByName(asset.Name) ?? assetBalanceItem.currentAssetBalance : assetBalanceItem.currentAssetBalance;
                            assetBalanceItem.currentAssetBalance = assetBalance;
                            assetBalanceItem.currentAsset = assetBalance.Asset;
                        }
                    }
                }

                if (toolStripComboBoxAsset != null && toolStripComboBoxAsset.Items.Count > 0)
                {
                    // The guard is raised around the text change so that the resulting
                    // SelectedIndexChanged does not call this setter again.
                    isPopulateToolBar = true;
                    string name = asset?.Name;
                    ComboBoxHelper.setComboText(toolStripComboBoxAsset, name);
                    // When the name is not among the items, the first entry is selected so the
                    // combo box never shows an empty selection.
                    if (toolStripComboBoxAsset.SelectedIndex == -1)
                    {
                        toolStripComboBoxAsset.SelectedIndex = 0;
                        name = ((Utils.ComboItem)toolStripComboBoxAsset.SelectedItem).value.ToString();
                    }
                    isPopulateToolBar = false;
                }

                // The table is redrawn every time the setter runs, including when populateToolBar
                // calls it just before its own final PopulateTable.
                PopulateTable();
            }
        }


        /// <summary>
        /// Moves the OnReinitializeAssetBalance subscription from the previous account to the new
        /// one, so only the shown account can mark the panel dirty. Passing null detaches
        /// everything, which destroy relies on. While linking is on, the new account is also
        /// registered with the cache's linkable account service.
        /// </summary>
        private void UpdateAccountCurrenciesAndItems(com.TalnoNor.Trading.cache.Account account) {

            if (mAccount != null) {
                mAccount.OnReinitializeAssetBalance -= OnAssetBalanceReinitialized;
            }
            mAccount = account;
            if (IsAccountLinking) {
                global::Charting.UserSession.Current.GetAccountCache().SubscribeToLinkableAccountService(mAccount);
            }
            if (mAccount != null) {
                mAccount.OnReinitializeAssetBalance += OnAssetBalanceReinitialized;
            }
        }


        /// <summary>
        /// Creates the provider and wires its callbacks. Values come from GetDisplayValue, visible
        /// keys from GetVisibleKeys, and the row list is disposed through DisposeAssetItems.
        /// Dynamic items come from GetProviderItems. The permission snapshot is taken at the same
        /// time, so ReInitialize rebuilds the fixed item list only when that permission changes
        /// afterwards.
        /// </summary>
        public override void InitializeDataProvider()
        {
            anyj = new VerticalPanelDataProvider2(mQuoteSettings);
            // AllItems is still empty at this point, so every item gets its default visibility and
            // empty colors.
            anyj.AllItems = CreateProviderItems(anyj, mQuoteSettings);
            anyj.GetValueDelegate = GetDisplayValue;
            anyj.GetItemsDelegate = GetVisibleKeys;
            anyj.ConfigureDelegate = DisposeAssetItems;
            anyj.GetPanelItemsDelegate = GetProviderItems;
            isAccountsInfoBlockVisible = IsAccountsInfoBlockVisible;
        }


        /// <summary>
        /// Builds one provider item per fixed column of a blank AccountRow, sorted by column sort
        /// weight. When the provider already has an item with the same id, its visibility and its
        /// four colors are kept, so a rebuild preserves the user's choices. Columns grouped under
        /// either Info key are skipped. A column marked hidden is never visible, whatever the
        /// earlier setting was.
        /// </summary>
        public static List<VerticalPanelDataProviderItem> CreateProviderItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            var items = new List<VerticalPanelDataProviderItem>();
            // The blank row only supplies column metadata such as header keys and hidden flags; it
            // is disposed once the loop ends.
            var tempInfo = new AccountRow(sett);
            for (int i = 0; i < tempInfo.ColumnCount(); i++) {
                // Ids are the column index as text, which is also the key GetValue later parses
                // back to an integer.
                VerticalPanelDataProviderItem item = (VerticalPanelDataProvider.AllItems == null || VerticalPanelDataProvider.AllItems.Count==0) ? null : VerticalPanelDataProvider.AllItems.Find(m => m.Id == i.ToString());
                ColumnParams colParams = tempInfo.GetColumnParams(i);
                string key = GetHeaderGroup(colParams.HeaderKey);

                if ((VerticalPanelDataProvider.Value is List<com.TalnoNor.Trading.cache.Account>)
                        && ((List<com.TalnoNor.Trading.cache.Account>)VerticalPanelDataProvider.Value).Count > 1
                        && key == "panel.accountDetails.Groups.4.RiskManagement")
                {
                    continue;
                }

                if (key == "panel.accountDetails.Groups.5.Info" || key == "property.panel.accountDetails.Groups.6.Info") {
                    continue;
                }

                items.Add(new VerticalPanelDataProviderItem {
                    id = i.ToString(),
                        Hidden = colParams.Hidden,
                        visible = !colParams.Hidden &&
                        (item==null ? IsDefaultVisibleColumn(i.ToString()) : item.visible),
                        localizationKey = colParams.HeaderKey,
                        tooltipKey = Utils.GetDescriptionKey(colParams.HeaderKey, null),
                        Group = key,
                        SortIndex = GetColumnSortIndex(i),
                        ValueBackColor = item==null?Color.Empty:item.ValueBackColor,
                        ValueForeColor = item==null?Color.Empty:item.ValueForeColor,
                        HeaderBackColor = item==null?Color.Empty:item.HeaderBackColor,
                        HeaderForeColor = item==null?Color.Empty:item.HeaderForeColor,
                    });
                }
                tempInfo.Dispose();
                tempInfo = null;

            items.Sort((a, b) => a.SortIndex.CompareTo(b.SortIndex));
            return items;
        }

        /// <summary>
        /// Instance variant that passes the panel's dictionary, so dynamic items keep and record
        /// their user settings.
        /// </summary>
        public List<VerticalPanelDataProviderItem> GetProviderItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett) {
            return BuildProviderItems(VerticalPanelDataProvider, sett, accountDinamicProperties);
        }

        /// <summary>
        /// Static variant with no dictionary; dynamic items are then built from their defaults and
        /// nothing is recorded.
        /// </summary>
        public static List<VerticalPanelDataProviderItem> BuildProviderItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett) {
            return BuildProviderItems(VerticalPanelDataProvider, sett, null);
        }

        /// <summary>
        /// Builds the items whose ids are not plain column indexes. With exactly one row, these are
        /// the asset balance's additional info fields and its buying power entries. With any row
        /// list, risk-plan position-value limits and per-instrument-type volume limits are added,
        /// numbered from 600 upward. Items are sorted by SortIndex before returning, and a provider
        /// without a row list gets an empty list.
        /// </summary>
        public static List<VerticalPanelDataProviderItem> BuildProviderItems(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett, Dictionary<string, VerticalPanelDataProviderItem> accountDinamicProperties) {

            var items = new List<VerticalPanelDataProviderItem>();

            var accInfo = VerticalPanelDataProvider.Value as List<AccountRow>;
            if (accInfo == null) {
                return items;
            }

            if (accInfo.Count == 1 && accInfo[0].GetCurrentAccount() != null && accInfo[0].currentAssetBalance != null) {
                if (accInfo[0].currentAssetBalance.AssetAdditionalInfo != null) {
                    foreach (var field in accInfo[0].currentAssetBalance?.AssetAdditionalInfo.Values) {
                        var item = ConvertAccountDynamicFieldToGridDataProviderItem(field, accountDinamicProperties);
                        if (item != null) {
                            items.Add(item);
                        }
                    }
                }


                // A blank AccountRow is built only to read the BuyingPower column's header key, so
                // buying power entries share that column's group and sort weight.
                string BuyingPowerAvailables = new AccountRow((SessionSettings)null).GetColumnParams((int)AccountValueId.BuyingPower).HeaderKey;
                // Each buying power entry is keyed by its own name, which serves as both its id
                // and its localization key; GetValue looks the same name up again.
                foreach (var BuyingPowerField in accInfo[0].currentAssetBalance.BuyingPowerAvailableFundsItems) {
                    var item = new VerticalPanelDataProviderItem {
                        Group = GetHeaderGroup(BuyingPowerAvailables),
                        SortIndex = GetColumnSortIndex((int)AccountValueId.BuyingPower),
                        LocalizationKey = BuyingPowerField.Key,
                        Id = BuyingPowerField.Key,
                    };
                    items.Add(item);
                }

            }

            // Passed by reference so both dynamic blocks share one counter; for example, two
            // risk-plan items get 600 and 601 and the first volume-limit item then gets 602.
            var sortIndex = 600;
            // Only position-value risk plans are used, matching the MaxPositionValuePerSymbol rows
            // they produce.
            var instGrpsRPs = GroupRiskPlanHelper.GetGroupRiskPlans(VerticalPanelDataProvider.Account.RiskPlan, MarginTypes.PositionValue);

            if(instGrpsRPs.Count > 0)
            {
                var VerticalPanelDataProviderItemsRiskPlan = CreateAccountDynamicFieldVerticalPanelDataProviderItems("panel.accounts.MaxPositionValuePerSymbol", "panel.accounts.MaxPositionValuePerSymbol.descr",
                    ref sortIndex, instGrpsRPs, IsSuperGroup);
                items.AddRange(VerticalPanelDataProviderItemsRiskPlan);
            }


            var instrumentTypes = VerticalPanelDataProvider.Account.InstrumentTypeVolumeLimit?.GetAllVolumeLimitsInstrumentTypes();

            ColumnRule accessibleRule = default;
            // Volume-limit rows are suppressed only when a rule exists for that column and the
            // rule set rejects it; with no rule mapped, they are allowed.
            var hiddenByRules = ColumnRuleMap.TryGetRule(AccountValueId.VolumeLimitPerInstrumentType, ref accessibleRule) && !RulesSet.IsColumnAllowed(accessibleRule); // the account columns' rule map

            if (instrumentTypes != null && instrumentTypes.Count > 0 && !hiddenByRules)
            {
                var VerticalPanelDataProviderItemsTypes = CreateAccountDynamicFieldVerticalPanelDataProviderItems("panel.accounts.VolumeLimit", "panel.accounts.VolumeLimit.Description",
                    ref sortIndex, instrumentTypes, InstrumentTypeVolumeLimit.GetLimitKey);

                items.AddRange(VerticalPanelDataProviderItemsTypes);
            }

            items.Sort((a, b) => a.SortIndex.CompareTo(b.SortIndex));

            return items;
        }

        /// <summary>
        /// Walks the instrument-group risk plans and emits one item per risk-plan entry that passes
        /// match, giving each a composite id from route, super-group flag, group id and product
        /// type. The header prefix is the instrument group's name and the postfix is the translated
        /// product type, which is omitted for the unknown product type. Super groups recurse into
        /// their child groups with the same counter, so child items are numbered right after their
        /// parent's.
        /// </summary>
        private static List<VerticalPanelDataProviderItem> CreateAccountDynamicFieldVerticalPanelDataProviderItems(string key, string tooltipKey,  ref int sortIndex, IReadOnlyList<InstrumentGroupRiskPlan> instrumentGroupRiskPlanItems, Func<InstrumentGroupRiskPlan, RiskPlanItem, bool> match)
        {
            var items = new List<VerticalPanelDataProviderItem>();
            foreach (var instrumentGroupRiskPlanItem in instrumentGroupRiskPlanItems)
            {
                foreach (var riskPlanItem in instrumentGroupRiskPlanItem.GetRiskPlanItems())
                {
                    if (match(instrumentGroupRiskPlanItem, riskPlanItem.Value))
                    {
                        // This id is the format ParseCompositeId splits back apart when GetValue
                        // is asked for the cell.
                        var id = CreateCompositeId(key, instrumentGroupRiskPlanItem.GetRouteId(), instrumentGroupRiskPlanItem.IsSuperGroup(), instrumentGroupRiskPlanItem.GetInstrumentGroupId(), riskPlanItem.Key);

                        var productType = riskPlanItem.Key;
                        var headerPrefix = global::Charting.UserSession.Current.DCache.GetInstrumentGroupCache().GetRow(instrumentGroupRiskPlanItem.GetInstrumentGroupId())?.Name;
                        var headerPostfix = productType != UnknownProductType ? global::Charting.Localization2.Translate("ProductType." + productType.ToString()) : null;

                        items.Add(new VerticalPanelDataProviderItem
                        {
                            IsCompositeId = true,
                            Id = id,
                            Group = GetHeaderGroup(key),
                            SortIndex = sortIndex++,
                            LocalizationKey = key,
                            HeaderPrefix = headerPrefix,
                            HeaderPostfix = headerPostfix,
                            tooltipKey = tooltipKey
                        });
                    }
                }

                if (instrumentGroupRiskPlanItem.IsSuperGroup())
                {
                    items.AddRange(CreateAccountDynamicFieldVerticalPanelDataProviderItems(key, tooltipKey, ref sortIndex, instrumentGroupRiskPlanItem.GetChildGroups(), match));
                }
            }

            return items;
        }

        /// <summary>
        /// Emits one item per instrument type, with an id of the key and the type's integer value.
        /// The localization key comes from getLocalizationKey when one is supplied, otherwise the
        /// shared key.
        /// </summary>
        private static List<VerticalPanelDataProviderItem> CreateAccountDynamicFieldVerticalPanelDataProviderItems(string key, string tooltipKey, ref int sortIndex, List<InstrumentTypeEnum> instrumentTypes, Func<InstrumentTypeEnum, string> getLocalizationKey)
        {
            var items = new List<VerticalPanelDataProviderItem>();
            foreach (var instrumentType in instrumentTypes)
            {
                var id = CreateCompositeId(key, instrumentType);

                items.Add(new VerticalPanelDataProviderItem
                {
                    IsCompositeId = true,
                    Id = id,
                    Group = GetHeaderGroup(key),
                    SortIndex = sortIndex++,
                    LocalizationKey = getLocalizationKey?.Invoke(instrumentType) ?? key,
                    tooltipKey = tooltipKey
                });
            }

            return items;
        }

        /// <summary>
        /// Turns one additional info field into a grid item that uses its API key as id. When a
        /// dictionary is supplied, any saved item under that key is applied on top, so user
        /// settings survive a rebuild, and the new item replaces the stored one. That way the
        /// dictionary always holds the item currently shown, which Properties saves.
        /// </summary>
        private static VerticalPanelDataProviderItem ConvertAccountDynamicFieldToGridDataProviderItem(AccountAdditionalInfoItem accountAdditionalInfoItem, Dictionary<string, VerticalPanelDataProviderItem> accountDinamicProperties)
        {
            var item = new VerticalPanelDataProviderItem
            {
                Group = accountAdditionalInfoItem.GroupInfo,
                SortIndex = accountAdditionalInfoItem.SortIndex,
                LocalizationKey = accountAdditionalInfoItem.NameKey,
                Id = accountAdditionalInfoItem.APIKey,
                tooltipKey = accountAdditionalInfoItem.ToolTipKey,
                visible = accountAdditionalInfoItem.Visible,
                GroupWeight = accountAdditionalInfoItem.GroupWeight
            };

            VerticalPanelDataProviderItem curentItem = null;
            if (accountDinamicProperties!=null)
            {
                if (accountDinamicProperties.TryGetValue(accountAdditionalInfoItem.APIKey, out curentItem))
                {
                    item.Apply(curentItem);
                }

                accountDinamicProperties[accountAdditionalInfoItem.APIKey] = item;
            }

            return item;
        }

        /// <summary>
        /// Match filter for position-value rows: a super group is checked against its super-group
        /// limit and any other group against its symbol-group limit. A null limit and a limit of -1
        /// both count as unset, so no row is created for them.
        /// </summary>
        private static bool IsSuperGroup(InstrumentGroupRiskPlan instrumentGroupsRiskPlan, RiskPlanItem riskPlanItem) {
            return instrumentGroupsRiskPlan.IsSuperGroup()
                ? riskPlanItem.MaxPositionValuePerSuperGroup.GetValueOrDefault(-1) != -1
                : riskPlanItem.MaxPositionValuePerSymbolGroup.GetValueOrDefault(-1) != -1;
        }

        #endregion Initialization

        #region Delegates
        /// <summary>
        /// Answers one cell for the key, formatted as text or as a raw value. Composite keys go to
        /// the risk-plan or volume-limit handlers. With exactly one row, numeric keys read that
        /// row's column, and other keys try dynamic fields and then buying power. With several
        /// rows, three margin columns become aggregate percentages and other columns are summed by
        /// data type. Errors are shown and give "", as does any key nothing matches.
        /// </summary>
        private static object GetValue(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider, bool needFormat)
        {
            try
            {
                var accInfo = VerticalPanelDataProvider.Value as List<AccountRow>;

                bool isSimpleColumn = true;
                // A key that does not parse leaves columnIndex at 0 through TryParse, so later
                // branches that compare columnIndex see column 0 for it.
                if (!int.TryParse(key, out var columnIndex))
                {
                    isSimpleColumn = false;
                    // Substring checks let the composite ids built in BuildProviderItems route to
                    // their handlers without parsing them first.
                    if (key.Contains("panel.accounts.MaxPositionValuePerSymbol"))
                    {
                        return HandleCellValueRequestWithTotalCrossPricePositionValue(key, VerticalPanelDataProvider, needFormat);
                    }
                    if (key.Contains("panel.accounts.VolumeLimit"))
                    {
                        return HandleCellValueRequestWithVolumeLimit(key, VerticalPanelDataProvider, needFormat);
                    }
                }


                if (accInfo!=null && accInfo.Count == 1)
                {
                    AccountRow assetBalanceItem = accInfo[0];
                    object o = null;
                    if (isSimpleColumn)
                    {
                        return needFormat
                                   ? assetBalanceItem.getColumnLabel(columnIndex, out o)
                                   : assetBalanceItem.getValue(columnIndex);
                    }

                    if (!Utils.IsPrivilegedUser(global::Charting.UserSession.Current.DCache.GetUsers().GetCurrentUser()) && global::Charting.UserSession.Current.DCache.Rules.IsAllowed("FUNCTION_DISPLAY_RESULTS", accInfo[0].GetCurrentAccount()) /* the data cache's rules (AccountFees in the other rendering) */)
                    {
                        return global::Charting.Localization2.Translate("general.N_A");
                    }
                    var addInfo = GetAccountDynamicField(key, assetBalanceItem);
                    if (addInfo != null)
                    {
                        return needFormat ? addInfo.FormatValue(assetBalanceItem.currentAssetBalance) : (object)addInfo.Value;
                    }

                    if (assetBalanceItem.currentAssetBalance != null && assetBalanceItem.currentAssetBalance.BuyingPowerAvailableFundsItems.TryGetValue(key, out double BuyingPowers))
                    {
                        return needFormat ? assetBalanceItem.currentAssetBalance.formatTruncatePrice(BuyingPowers) : (object)BuyingPowers;
                    }
                }
                else if (accInfo != null && accInfo.Count > 0)
                {
                    // Percent columns cannot be summed across accounts, so they are recomputed
                    // from summed cross-price amounts; rows missing an account or balance add
                    // nothing to the totals.
                    if (columnIndex == (int)AccountValueId.StopOutValue || columnIndex == (int)AccountValueId.MarginRequirement || columnIndex == (int)AccountValueId.CurrentMargin)
                    {
                        double total = 0;
                        double totalMaint = 0;
                        double mlp = 0;
                        foreach (AccountRow account in accInfo)
                        {
                            if (account != null && account.GetCurrentAccount() != null && account.currentAssetBalance != null)
                            {
                                total += account.GetCurrentAccount().CurrentBalanceCrossPrice;
                                totalMaint += account.currentAssetBalance.MaintMarginForPositionCrossPrice;
                                mlp += account.GetCurrentAccount().BalancePlusAllRisksCrossPrice - account.currentAssetBalance.BlockedForOrdersCrossPrice;

                            }
                        }
                        // Margin requirement percent is the summed requirement over summed current
                        // balance; for balances 1000 and 3000 with requirements 100 and 300 that
                        // is 400 / 4000 * 100 = 10 %, and a zero total balance gives 0.
                        if (columnIndex == (int)AccountValueId.MarginRequirement)
                        {
                            double TotalMarginRequirement = 0;
                            for (int i = 0; i < accInfo.Count; i++)
                            {
                                TotalMarginRequirement += (double)accInfo[i].getValue((int)AccountValueId.MarginRequirementCrossPrice);
                            }

                            double percentMarjinRequirement = 0;
                            if (total != 0)
                            {
                                percentMarjinRequirement = TotalMarginRequirement / total * 100;
                            }
                            return needFormat ? Utils.GetNumberFormatter().FormatNumber(percentMarjinRequirement) + " %" : (object)percentMarjinRequirement;
                        }
                        // Stop-out percent is summed maintenance margin over summed (balance plus
                        // all risks minus blocked for orders), capped at 100; for example 50 over
                        // 200 gives 25 %, 300 over 200 would give 150 and is capped to 100, and a
                        // zero denominator gives 0.
                        if (columnIndex == (int)AccountValueId.StopOutValue)
                        {
                            double totalOnCashCrossPrice = 0;

                            if (mlp != 0)
                            {
                                totalOnCashCrossPrice = Math.Min(totalMaint * 100 / mlp, 100);
                            }

                            return needFormat ? Utils.GetNumberFormatter().FormatNumber(totalOnCashCrossPrice) + " %" : (object)totalOnCashCrossPrice;
                        }
                        // Current margin percent follows the same rule as margin requirement,
                        // using the summed cross-price current margin.
                        if (columnIndex == (int)AccountValueId.CurrentMargin)
                        {
                            double totalMargin = 0;
                            for (int i = 0; i < accInfo.Count; i++)
                            {
                                totalMargin += (double)accInfo[i].getValue((int)AccountValueId.CurrentMarginCrossPrice);
                            }
                            double percentMarjin = 0;
                            if (total != 0)
                            {
                                percentMarjin = totalMargin / total * 100;
                            }
                            return needFormat ? Utils.GetNumberFormatter().FormatNumber(percentMarjin) + " %" : (object)percentMarjin;
                        }
                    }

                    // The first row's data type decides how values are unboxed; the casts require
                    // each row to box exactly that type, and types other than Double, Int and Long
                    // leave the total at 0.
                    QuickTableComparingType type = accInfo.Count > 0 ? accInfo[0].GetDataType(columnIndex) : QuickTableComparingType.None;
                    double totalAmount = 0.0;
                    switch (type)
                    {
                        case QuickTableComparingType.Double:
                            for (int i = 0; i < accInfo.Count; i++)
                            {
                                totalAmount += (double)accInfo[i].getValue(columnIndex);
                            }
                            break;

                        case QuickTableComparingType.Int:
                            for (int i = 0; i < accInfo.Count; i++)
                            {
                                totalAmount += (int)accInfo[i].getValue(columnIndex);
                            }
                            break;
                        case QuickTableComparingType.Long:
                            for (int i = 0; i < accInfo.Count; i++)
                            {
                                totalAmount += (long)accInfo[i].getValue(columnIndex);
                            }
                            break;
                    }

                    if (accInfo.Count > 0)
                    {
                        // The first row formats the total for the column, so the result follows
                        // that row's formatting.
                        return accInfo[0].FormatTotal(totalAmount, columnIndex);
                    }

                    return Utils.GetNumberFormatter().FormatNumber(totalAmount);
                }
            }
            catch (Exception ex)
            {
                Utils.ShowException(ex);
            }

            return "";
        }

        /// <summary>
        /// Joins the parts with underscores, for example a key, route 3, super group true, group 12
        /// and a product type whose integer value is 2 become
        /// "…MaxPositionValuePerSymbol_3_True_12_2".
        /// </summary>
        private static string CreateCompositeId(string key, int routeId, bool isSuperGroup, int instrumentGroupId, ProductType productType)
        {
            return $"{key}_{routeId}_{isSuperGroup}_{instrumentGroupId}_{(int)productType}";
        }

        /// <summary>
        /// Reverses the five-part composite id by reading the last four underscore parts as route,
        /// super-group flag, instrument group and product type. Unless all four parse, the original
        /// key comes back unchanged with zero, false and the unknown product type, which the
        /// handler treats as not composite. Leading parts are joined again without separators, so a
        /// base key is restored exactly only if it has no underscore, as the keys used here do not.
        /// </summary>
        private static (string key, int routeId, bool isSuperGroup, int instrumentGroupId, ProductType productType) ParseCompositeId(string key)
        {
            var parts = key.Split('_');

            string notComposedKey = key;
            int routeId = 0;
            bool isSuperGroup = false;
            int instrumentGroupId = 0;
            ProductType productType = UnknownProductType;

            if (parts.Length >= 5)
            {
                var productTypeKey = parts[parts.Length-1];
                var instrumentGroupIdKey = parts[parts.Length - 2];
                var isSuperGroupKey = parts[parts.Length - 3];
                var routeIdKey = parts[parts.Length - 4];

                var productTypeParsed = int.TryParse(productTypeKey, out int riskPlanItemId);
                var instrumentGroupIdKeyParsed = int.TryParse(instrumentGroupIdKey, out int instrumentGroupIdValue);
                // bool.TryParse accepts the "True" and "False" text produced by bool interpolation
                // in CreateCompositeId, ignoring case.
                var isSuperGroupParsed = bool.TryParse(isSuperGroupKey, out bool isSuperGroupValue);
                var routeIdKeyParsed = int.TryParse(routeIdKey, out int routeIdValue);

                if (productTypeParsed && instrumentGroupIdKeyParsed && isSuperGroupParsed && routeIdKeyParsed)
                {
                    notComposedKey = "";
                    for (int i = 0; i < parts.Length - 4; i++)
                    {
                        notComposedKey += parts[i];
                    }

                    routeId = routeIdValue;
                    isSuperGroup = isSuperGroupValue;
                    instrumentGroupId = instrumentGroupIdValue;
                    productType = (ProductType)riskPlanItemId;
                }
            }

            return (notComposedKey, routeId, isSuperGroup, instrumentGroupId, productType);
        }

        private static string CreateCompositeId(string key, InstrumentTypeEnum instrumentType)
        {
            return $"{key}_{(int)instrumentType}";
        }

        /// <summary>
        /// Splits off the last underscore part as the instrument type; for
        /// "panel.accounts.VolumeLimit_5" that gives the base key and type 5. Without a numeric
        /// last part, the key comes back unchanged with the unknown type.
        /// </summary>
        private static (string key, InstrumentTypeEnum instrumentType) ParseInstrumentTypeCompositeId(string key)
        {
            var parts = key.Split('_');

            string notComposedKey = key;
            InstrumentTypeEnum instrumentType = InstrumentTypeEnum.UNKNOWN_TYPE;

            if (parts.Length >= 2)
            {
                var intrumentKey = parts[parts.Length - 1];

                if (int.TryParse(intrumentKey, out int intrumentValue))
                {
                    notComposedKey = "";
                    for (int i = 0; i < parts.Length - 1; i++)
                    {
                        notComposedKey += parts[i];
                    }

                    instrumentType = (InstrumentTypeEnum)intrumentValue;
                }
            }

            return (notComposedKey, instrumentType);
        }

        /// <summary>
        /// Produces a position-value cell as the current position value over the configured
        /// maximum, choosing the super-group or symbol-group figures by the id's flag. A missing
        /// position value or a missing limit counts as 0. Both numbers are formatted in the limit's
        /// currency when it names one, otherwise in the provider's asset balance currency. Text
        /// mode returns "current/limit", and raw mode returns a ColoredValue holding both numbers
        /// and strings.
        /// </summary>
        private static object HandleCellValueRequestWithTotalCrossPricePositionValue(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider, bool needFormat)
        {
            var parsedKey = ParseCompositeId(key);

            // An unchanged key means the id did not parse as composite, and null is returned
            // instead of a value.
            if (parsedKey.key == key)
            {
                return null;
            }

            if (parsedKey.key == "panel.accounts.MaxPositionValuePerSymbol")
            {
                var maxPosValue = GroupRiskPlanHelper.GetRiskPlanItem(VerticalPanelDataProvider.Account.RiskPlan, MarginTypes.PositionValue, parsedKey.routeId, parsedKey.instrumentGroupId, parsedKey.productType);
                var currentAccountPositionVal = VerticalPanelDataProvider.AssetBalance.GetPositionValue(parsedKey.routeId, parsedKey.instrumentGroupId, parsedKey.productType);
                Asset asset = null;

                double TPVval = 0;
                double MPPVval = 0;
                
                if (currentAccountPositionVal != null)
                {
                    TPVval = parsedKey.isSuperGroup
                                  ? currentAccountPositionVal.SuperGroupValue
                                  : currentAccountPositionVal.SymbolGroupValue;
                }

                if (maxPosValue != null)
                {
                    MPPVval = parsedKey.isSuperGroup
                                  ? maxPosValue.MaxPositionValuePerSuperGroup.GetValueOrDefault(MPPVval)
                                  : maxPosValue.MaxPositionValuePerSymbolGroup.GetValueOrDefault(MPPVval);

                    if (maxPosValue.PositionValueCurrencyId.HasValue)
                    {
                        asset = global::Charting.UserSession.Current.DCache.FindAsset(maxPosValue.PositionValueCurrencyId.Value);
                    }
                }

                if (asset == null)
                {
                    asset = VerticalPanelDataProvider.AssetBalance.Asset;
                }

                string TPVStr = asset.formatPrice(TPVval);
                string MPPVStr = asset.formatPrice(MPPVval);

                if (needFormat)
                {
                    return $"{TPVStr}/{MPPVStr}";
                }
                else
                {
                    return new ColoredValue<double>(TPVval, MPPVval, TPVStr, MPPVStr);
                }
            }

            return null;
        }

        /// <summary>
        /// Produces a volume-limit cell for the instrument type in the id. Raw mode returns a
        /// ColoredValue pairing the two numbers with their strings, and text mode joins the two
        /// strings with ConcatLimitValuesStr. Keys that are not composite, or whose base key
        /// differs, return null.
        /// </summary>
        private static object HandleCellValueRequestWithVolumeLimit(string key, VerticalPanelDataProvider2 VerticalPanelDataProvider, bool needFormat)
        {
            var parsedKey = ParseInstrumentTypeCompositeId(key);

            if (parsedKey.key == key)
            {
                return null;
            }

            if (parsedKey.key == "panel.accounts.VolumeLimit")
            {
                if (!needFormat)
                {
                    var limits = InstrumentTypeVolumeLimit.GetLimitValues(VerticalPanelDataProvider.Account, VerticalPanelDataProvider.AssetBalance, parsedKey.instrumentType);
                    var limitsStr = InstrumentTypeVolumeLimit.GetLimitValuesStr(VerticalPanelDataProvider.Account, VerticalPanelDataProvider.AssetBalance, parsedKey.instrumentType);

                    return new ColoredValue<double>(limits.Item1, limits.Item2, limitsStr.Item1, limitsStr.Item2);
                }
                else
                {
                    var limitsStr = InstrumentTypeVolumeLimit.GetLimitValuesStr(VerticalPanelDataProvider.Account, VerticalPanelDataProvider.AssetBalance, parsedKey.instrumentType);
                    return InstrumentTypeVolumeLimit.ConcatLimitValuesStr(limitsStr.Item1, limitsStr.Item2);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null both when the balance has no additional info and when the key is absent, so
        /// callers can fall through to other lookups.
        /// </summary>
        private static AccountAdditionalInfoItem GetAccountDynamicField(string key, AccountRow assetBalanceItem) {
            AccountAdditionalInfoItem addInfo = null;
            if (assetBalanceItem.currentAssetBalance?.AssetAdditionalInfo != null) {
                assetBalanceItem.currentAssetBalance.AssetAdditionalInfo.TryGetValue(key, out addInfo);
            }

            return addInfo;
        }

        /// <summary>
        /// Возвращает список доступных столбцов в виде списка строк
        /// </summary>
        /// <param name="VerticalPanelDataProvider">ссылка на объект source-данных VerticalPanelDataProvider</param>
        /// <returns>список доступных столбцов в виде списка строк</returns>
        public static List<string> GetVisibleKeys(VerticalPanelDataProvider2 VerticalPanelDataProvider, SessionSettings sett)
        {
            List<AccountRow> accInfo = VerticalPanelDataProvider.Value as List<AccountRow>;
            List<string> columns = new List<string>();
            if (accInfo != null && accInfo.Count == 1)
            {
                if (accInfo[0].GetCurrentAccount() == null)
                {
                    return columns;
                }
                foreach (int field in GetVisibleColumns(accInfo[0], false))
                {
                    columns.Add(field.ToString());
                }
                var assetBalance = accInfo[0].currentAssetBalance;
                if (assetBalance == null)
                {
                    return columns;
                }
                if (assetBalance?.AssetAdditionalInfo != null)
                {
                    foreach (AccountAdditionalInfoItem info in accInfo[0].currentAssetBalance.AssetAdditionalInfo.Values)
                    {
                        columns.Add(info.APIKey);
                    }
                }

                foreach (KeyValuePair<string, double> BuyingPowerField in assetBalance.BuyingPowerAvailableFundsItems) {
                    columns.Add(BuyingPowerField.Key);
                }
            }
            else
            {
                AccountRow tempInfo = new AccountRow(sett);
                for (int i = 0; i < tempInfo.ColumnCount(); i++)
                {
                    AccountValueId columnId = (AccountValueId)i;
                    // A negative MaximumLot value on the blank row means the column is left out of
                    // the multi-account view.
                    if (columnId == AccountValueId.MaximumLot)
                    {
                        object quantity = tempInfo.getValue(i);
                        if (quantity is int && (int)quantity < 0)
                        {
                            continue;
                        }
                    }
                    // This range check depends on the enum's declared order, so inserting new ids
                    // between these two members changes what is excluded.
                    if (columnId >= AccountValueId.AccountCurrency && columnId <= AccountValueId.OrderMaxCashQuantity)
                    {
                        continue;
                    }
                    if (columnId == AccountValueId.MarginAndRisks
                        || columnId == AccountValueId.AccountSwap
                        || columnId == AccountValueId.RollForwardProfit
                        || columnId == AccountValueId.flagComNarrativeText11
                        || columnId == AccountValueId.TodayVolumeSum3
                        || columnId == AccountValueId.TodayFees
                        || columnId == AccountValueId.TodayCommissions
                        || columnId == AccountValueId.BalancePlusAllRisksTotal
                        || columnId == AccountValueId.Visibility
                        || columnId == AccountValueId.AccumulatedEquity
                        || columnId == AccountValueId.ComNarrativeText3
                        || columnId == AccountValueId.ComNarrativeText4
                        || columnId == AccountValueId.ComNarrativeText11)
                    {
                        continue;
                    }

                    QuickTableComparingType type = tempInfo.GetDataType(i);
                    if (type != QuickTableComparingType.String && type != QuickTableComparingType.None)
                    {
                        columns.Add(i.ToString());
                    }
                }
                tempInfo.Dispose();
                tempInfo = null;

            }
            return columns;
        }

        /// <summary>
        /// Lists the non-hidden column indexes worth showing for one row. Many limit columns are
        /// dropped when their value, or a related account setting, holds the sentinel -1 (some also
        /// on 0, NaN or no value at all). Some columns, such as the weekly, unrealized and drawdown
        /// limits and the per-instrument-type volume limit, are always dropped here. Several checks
        /// cast getValue to double or int and expect that exact boxed type.
        /// </summary>
        public static List<int> GetVisibleColumns(AccountRow assetItem, bool hideInfoBlock = false)
        {
            List<int> columns = new List<int>();
            if (assetItem != null)
            {
                for (int i = 0; i < assetItem.ColumnCount(); i++)
                {
                    ColumnParams colParams = assetItem.GetColumnParams(i);
                    if (colParams.Hidden == false)
                    {
                        AccountValueId ind = (AccountValueId)i;
                        // Inside this id range, except for the two ids handled separately below, a
                        // value of 0 or -1 hides the column.
                        if (ind >= AccountValueId.MaxPositions && ind <= AccountValueId.OrderMaxCashQuantity
                            && ind != AccountValueId.TransactionMinAmount && ind != AccountValueId.MinAmount)
                        {
                            object quantity = assetItem.getValue(i);
                            if ((quantity is double && ((double)quantity == 0d || (double)quantity == -1d)) || (quantity is int && ((int)quantity == 0 || (int)quantity == -1)))
                            {
                                continue;
                            }
                        }

                        if ((ind == AccountValueId.MaxDailyProfit || ind == AccountValueId.MaxDailyLossLimit || ind == AccountValueId.MaxPendingOrdersValue) && (double)assetItem.getValue(i) == -1d)
                        {
                            continue;
                        }

                        if (ind == AccountValueId.TransactionMinAmount)
                        {
                            // TransactionMinAmount is shown only when the account has a
                            // MaxOrderCapital other than -1.
                            if (!assetItem.GetCurrentAccount().MaxOrderCapital.HasValue)
                            {
                                continue;
                            }

                            if (assetItem.GetCurrentAccount().MaxOrderCapital.Value == -1)
                            {
                                continue;
                            }
                        }
                        
                        if (ind == AccountValueId.MinAmount && assetItem.GetCurrentAccount().MaxDailyLossLimit == -1)
                        {
                            continue;
                        }

                        // MarginDeficiency appears only for multi-asset accounts.
                        if (ind == AccountValueId.MarginDeficiency && assetItem.GetCurrentAccount().AccountType != AccountType.MultiAsset)
                        {
                            continue;
                        }

                        if (ind == AccountValueId.MaxOrderCapital && (double)assetItem.getValue(i) == -1d)
                        {
                            continue;
                        }

                        // The caller can ask to hide summary columns, for example when an info
                        // block shows them elsewhere.
                        if (hideInfoBlock && AccountRow.IsSummaryColumn(ind))
                        {
                            continue;
                        }

                        if (ind == AccountValueId.MaxPendingOrders && assetItem.GetCurrentAccount().MaxDailyLossLimit == -1)
                        {
                            continue;
                        }

                        if (ind == AccountValueId.MaxDailyProfit && assetItem.GetCurrentAccount().TrailingDrawdownLevel == -1)
                        {
                            continue;
                        }

                        if ((ind == AccountValueId.MaxPendingOrdersValue || ind == AccountValueId.MinMargin) && assetItem.GetCurrentAccount().MaxWeeklyLossLimit == -1)
                        {
                            continue;
                        }

                        if ((ind == AccountValueId.UnrealizedLossLimit || ind == AccountValueId.UnrealizedLossLimitPercent) && assetItem.GetCurrentAccount().MaxUrealizedLossLimit == -1)
                        {
                            continue;
                        }

                        if (ind == AccountValueId.TotalMaxPositionsQty)
                        {
                            object quantity = assetItem.getValue(i);
                            if (quantity == null || (double)quantity < 0.0)
                            {
                                continue;
                            }
                        }

                        // These four ids are never listed by this method whatever their values;
                        // the per-instrument-type volume limit is shown through the composite rows
                        // from BuildProviderItems instead.
                        if (ind == AccountValueId.MaxWeeklyLossLimit
                            || ind == AccountValueId.MaxUnrealizedLossLimit
                            || ind == AccountValueId.MaxDrawDownLevel
                            || ind == AccountValueId.VolumeLimitPerInstrumentType)
                        {
                            continue;
                        }

                        if (ind == AccountValueId.AccountType && string.IsNullOrEmpty((string)assetItem.getValue(i)))
                        {
                            continue;
                        }

                        if (ind == AccountValueId.AvailableDayTrades && (int)assetItem.getValue(i) == -1)
                        {
                            continue;
                        }

                        if (ind == AccountValueId.MaxRelativeDailyLossLimit)
                        {
                            // MaxRelativeDailyLossLimit depends on the account's MaxDrawDownLevel
                            // being present and not NaN, not on its own value.
                            if (!assetItem.GetCurrentAccount().MaxDrawDownLevel.HasValue)
                            {
                                continue;
                            }

                            if (double.IsNaN(assetItem.GetCurrentAccount().MaxDrawDownLevel.Value))
                            {
                                continue;
                            }
                        }

                        if (ind == AccountValueId.MaxRelativeDrawDownLevel)
                        {
                            if (!assetItem.GetCurrentAccount().MaxRelativeDrawDownLevel.HasValue)
                            {
                                continue;
                            }

                            if (assetItem.GetCurrentAccount().MaxRelativeDrawDownLevel.Value == -1)
                            {
                                continue;
                            }
                        }

                        // BaseMarkupSum2 is hidden once the account has more than one asset
                        // balance.
                        if (ind == AccountValueId.BaseMarkupSum2 && assetItem.GetCurrentAccount().assetBalances.Count > 1)
                        {
                            continue;
                        }

                        if (ind == AccountValueId.LossLimitPerTrade && !assetItem.GetCurrentAccount().LossLimitPerTrade.HasValue)
                        {
                            continue;
                        }

                        if (ind == AccountValueId.FreeCommissionLimit && assetItem.GetCurrentAccount().FreeCommission == -1)
                        {
                            continue;
                        }

                        if (ind == AccountValueId.MaxPositionQtyPerSymbol)
                        {
                            var quantity = assetItem.getValue(i);
                            if (!(quantity is double))
                            {
                                continue;
                            }
                            if (double.IsNaN((double)quantity))
                            {
                                continue;
                            }
                        }

                        // A missing balance is read as NaN, so the column is hidden in that case
                        // too.
                        if (ind == AccountValueId.AvailableExposureUtilizationValue && double.IsNaN(assetItem.currentAssetBalance?.MaxRelativeDailyLossLimit ?? double.NaN))
                        {
                            continue;
                        }

                        columns.Add(i);
                    }
                }
            }

            return columns;
        }

        /// <summary>
        /// Maps the visible columns to header keys, skipping keys the localizer hides, then appends
        /// the keys of visible additional info fields that are not hidden. The order is fixed
        /// columns first, then dynamic fields in dictionary order.
        /// </summary>
        public static List<string> GetVisibleItemKeys(AccountRow assetItem, bool hideInfoBlock = false)
        {
            List<string> columns = new List<string>();
            var columnIndexes = GetVisibleColumns(assetItem, hideInfoBlock);
            foreach (var colIndex in columnIndexes)
            {
                string key = assetItem.GetColumnParams(colIndex).HeaderKey;
                if (!Localizer.IsHidden(key))
                {
                    columns.Add(key);
                }
            }

            if (assetItem.currentAssetBalance?.AssetAdditionalInfo != null)
            {
                foreach (var columnGroup in assetItem.currentAssetBalance?.AssetAdditionalInfo)
                {
                    if (columnGroup.Value.Visible && !Localizer.IsHidden(columnGroup.Key))
                    {
                        columns.Add(columnGroup.Key);
                    }
                }
            }

            return columns;
        }

        /// <summary>
        /// Called by the provider through ConfigureDelegate; it disposes every row and empties the
        /// list in place, so the provider's list object stays the same but holds nothing.
        /// </summary>
        public static void DisposeAssetItems(VerticalPanelDataProvider2 VerticalPanelDataProvider) {
            List<AccountRow> accInfo = VerticalPanelDataProvider.Value as List<AccountRow>;
            if (accInfo != null) {
                for (int i = 0; i < accInfo.Count; i++) {
                    accInfo[i].Dispose();
                }
                accInfo.Clear();
            }
        }

        #endregion Delegates

        /// <summary>
        /// Gets an account in the panel.
        /// </summary>
        /// <returns>Account object</returns>
        public override com.TalnoNor.Trading.cache.Account GetAccount()
        {
            // With a selector, the selector's first selected account wins even if the row list
            // holds other accounts.
            if (selectAccount != null)
            {
                return com.TalnoNor.Trading.cache.Account.GetFirstAccount(selectAccount.SelectedAccounts);
            }
            List<AccountRow> accInfo = anyj.Value as List<AccountRow>;
            if (accInfo != null && accInfo.Count > 0)
            {
                return accInfo[0].GetCurrentAccount();
            }
            return null;
        }

        /// <summary>
        /// gets an assetBalance for the selected asset.
        /// </summary>
        /// <returns></returns>
        public override AssetBalance GetAssetBalance() {
            // Uses the account's balance for the selected asset's name, falling back to the base
            // implementation when there is no selected asset, no account or no balance of that
            // name.
            return SelectedAsset != null ? GetAccount()?.GetAssetBalanceByName(SelectedAsset.Name) ?? base.GetAssetBalance() : base.GetAssetBalance();
        }

        /// <summary>
        /// Has no effect when the session has a single account and therefore no selector.
        /// </summary>
        public void SetAccount(com.TalnoNor.Trading.cache.Account account)
        {
            if (selectAccount != null)
            {
                selectAccount.SelectedAccounts = new List<com.TalnoNor.Trading.cache.Account> { account };
            }
        }

        /// <summary>
        /// Linking always broadcasts at most one account, the one GetAccount returns.
        /// </summary>
        public override List<com.TalnoNor.Trading.cache.Account> GetLinkingAccount() {
            return (GetAccount()?.ToList());
        }

        /// <summary>
        /// Both this method and OnDisconnectFromCore check FeatureToggles the same way, so the four
        /// subscriptions are added and removed in matching pairs.
        /// </summary>
        protected override void OnConnectToCore()
        {
            if (FeatureToggles != null)
            {
                global::Charting.UserSession.Current.GetAccountCache().AddCurrentAccountChangedHandler(OnCurrentAccountChanged);
                global::Charting.UserSession.Current.OnIsAllowedChanged += UpdateAvailableFeatures;
                global::Charting.UserSession.Current.DCache.AddCashReinitializedHandler(OnCashReinitialized);
                global::Charting.UserSession.Current.DCache.RiskPlanChanged += OnRiskPlanChanged;
            }

            base.OnConnectToCore();
        }

        protected override void OnDisconnectFromCore()
        {
            if (FeatureToggles != null)
            {
                global::Charting.UserSession.Current.GetAccountCache().RemoveCurrentAccountChangedHandler(OnCurrentAccountChanged);
                global::Charting.UserSession.Current.OnIsAllowedChanged -= UpdateAvailableFeatures;
                global::Charting.UserSession.Current.DCache.RemoveCashReinitializedHandler(OnCashReinitialized);
                global::Charting.UserSession.Current.DCache.RiskPlanChanged -= OnRiskPlanChanged; // the data cache's removal of AddRiskPlanChangedHandler
            }

            base.OnDisconnectFromCore();
        }

        /// <summary>
        /// Runs on the UI thread, re-entering through a synchronous Invoke when called from
        /// elsewhere. The fixed item list is rebuilt only when the info-block permission has
        /// changed. The phone-deal bar is shown only when both the phone dealer and users admin
        /// functions are allowed. The account selector is created the first time several accounts
        /// exist and torn down when they do not. Feature flags and the toolbar are refreshed last,
        /// so they see the final set of controls.
        /// </summary>
        public override void ReInitialize()
        {
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                // Invoke waits for the UI thread to finish, so callers return only after the
                // reinitialization has run.
                ComboBoxHelper.UiThreadControl.Invoke(new RefreshHandler(ReInitialize));
                return;
            }

            base.ReInitialize();

            var _isAccountsInfoBlockVisible = IsAccountsInfoBlockVisible;
            if (isAccountsInfoBlockVisible != _isAccountsInfoBlockVisible)
            {
                anyj.AllItems = CreateProviderItems(anyj, mQuoteSettings);
                isAccountsInfoBlockVisible = _isAccountsInfoBlockVisible;
            }

            // Runs after any rebuild, so visibility is loaded against the current item list.
            anyj.LoadVisibleItems(anyj, mQuoteSettings);

            if (panelLink != null && FeatureToggles != null)
            {
                accountInfoBar.Visible = panelLink.CheckVisible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PHONEDEALER") && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN", null);
                // Keeps the bottom bar at the back of the z-order so it is docked before the table
                // fills the remaining space.
                accountInfoBar.SendToBack();
            }

            if (FeatureToggles != null && global::Charting.UserSession.Current.GetAccountCache().HasMultipleAccounts())
            {
                if (selectAccount == null)
                {
                    selectAccount = new UserSelector(global::Charting.UserSession.Current);
                    selectAccount.AllowRaiseSelectionsChanges = true;
                    selectAccount.Size = new Size(150, 25);
                    selectAccount.Location = new Point(3, 5);
                    // Single selection only, with no "all" entry, so GetAccount always reflects
                    // one chosen account.
                    selectAccount.AccountLookup.AllowMultySelect = false;
                    selectAccount.AccountLookup.ForceShow = true;
                    selectAccount.AccountLookup.UseAllItem = false;
                    selectAccount.UserChanged += OnSelectedAccountChanged;

                    selectAccount.RefreshTooltip();

                    var primaryAccount = global::Charting.UserSession.Current.DCache.GetUsers().GetCurrentUser().Account; // the session user's primary account
                    // The selector starts on the session user's primary account; the boolean
                    // argument is the same one populate passes when repopulating.
                    selectAccount.PopulateUsers(primaryAccount.AccountLogin, true);
                    // The panel's account list boxes are reset to hold only this selector's
                    // lookup.
                    AccountListBoxes.Clear();
                    AccountListBoxes.Add(selectAccount.AccountLookup);
                }

                linkButton.Visible = true;
                selectAccount.Visible = true;
            }
            else
            {
                if (selectAccount != null)
                {
                    // The selector is removed from the controls, unsubscribed and disposed before
                    // the reference is dropped, so a later multi-account session builds a fresh
                    // one.
                    if (this.Controls.Contains(selectAccount))
                    {
                        this.Controls.Remove(selectAccount);
                    }
                    selectAccount.UserChanged -= OnSelectedAccountChanged;
                    selectAccount.Dispose();
                    selectAccount = null;
                }
                linkButton.Visible = false;
            }
            UpdateAvailableFeatures();
            populateToolBar();
        }

        public override void AccountLinking_In(List<com.TalnoNor.Trading.cache.Account> accounts, ApplicationPanelBase app = null) {
            if (selectAccount != null) {
                selectAccount.SetAccounts(accounts);
            }
        }

        /// <summary>
        /// Returns before touching child controls when the table has not been built yet, which is
        /// the case before jbInit runs.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            if (PositionStore == null)
            {
                return;
            }

            PositionStore.Font = AppContext2.Instance.GetFonts().GetRegularFont();

            if (selectAccount != null)
            {
                selectAccount.RefreshTooltip();
            }

            if (panelLink != null)
            {
                panelLink.ApplyLocalizedTexts();
            }

            if (linkButton != null)
            {
                linkButton.Tooltip = global::Charting.Localization2.Translate("panel.AccountDetailsPanel.LinkButton.Tooltip");
            }
        }

        /// <summary>
        /// Инициализация контролов панели AccountDetails
        /// </summary>
        public override void jbInit()
        {
            #region Панель выбора интструмента

            panel3 = new System.Windows.Forms.Panel();
            panel3.Height = 35;
            panel3.Padding = new System.Windows.Forms.Padding(1,5,1,5);
            panel3.Dock = DockStyle.Top;
            panel3.MouseLeave += MainPanelGrid_MouseLeave;
            Controls.Add(panel3);

            toolStripComboBoxAsset = new AdvancedComboBox();
            toolStripComboBoxAsset.Size = new System.Drawing.Size(100, 25);
            toolStripComboBoxAsset.Location = new System.Drawing.Point(3, 5);
            toolStripComboBoxAsset.DropDownStyle = ComboBoxStyle.DropDown;
            toolStripComboBoxAsset.AutoComplete = true;
            toolStripComboBoxAsset.Visible = false;
            toolStripComboBoxAsset.SelectedIndexChanged += AssetComboBox_SelectedIndexChanged;
            panel3.Controls.Add(toolStripComboBoxAsset);

            linkButton = new AdvancedButton
            {
                Name = "accountLinkButton",
                Dock = DockStyle.Right,
                Size = new System.Drawing.Size(25, 25),
                Style = AdvancedButtonStyle.Standard,
                ImageAlign = ContentAlignment.MiddleCenter,
                MainButtonGroupLocation = AdvancedButtonGroupLocation.Middle,
                AutoCheckOnClick = true,
                TabStop = false,
                Checked = IsAccountLinking
            };
            linkButton.CheckedChanged += ToggleLinkButton_CheckedChanged;

            #endregion

            #region Панель таблицы
            PositionStore = new QuickTable();

            // The table is bound to this panel with an AccountDetailRow row type, so its rows are
            // the AccountDetailRow items that FindItemsByKeys scans.
            PositionStore.BindTable(new AccountDetailRow(), this);
            PositionStore.IsPanelTable = true;
            PositionStore.EnableKeyDownFunctions = true;
            PositionStore.AutoCheckBoxVisible = false;
            PositionStore.EnableMouseDownEvent = true;
            PositionStore.EnableDrawLine = true;
            PositionStore.AllowRowDrag = true;
            PositionStore.PopupMenu = PopupMenu;
            PositionStore.EnableThemeColors = true;
            PositionStore.HeaderVisible = false;
            PositionStore.EnableSaveOrder = false;
            // The table's own data provider is turned off; this panel feeds it through anyj.
            PositionStore.EnableDataProvider = false;
            PositionStore.ColoringRowsEnabled = false;
            PositionStore.AllowColumnResize = false;
            PositionStore.AllowColumnReorder = false;
            PositionStore.SortColumnIndex2 = 2;
            PositionStore.SortColumnIndex = 3;
            PositionStore.AllowTotal = false;
            PositionStore.AllowHotkeys = true;
            PositionStore.AllowColumnReorder = true;
            PositionStore.ColumnSelectMode = ColumnSelectMode.Single;
            // Group headers arrive as the group localization keys from GetHeaderGroup and are
            // translated on display.
            PositionStore.GroupTextProvider = AccountDetailsPanel_OnLocalizeGroup;
            PositionStore.MouseLeave += MainPanelGrid_MouseLeave;

            #endregion

            accountInfoBar = new StyledPanel();
            accountInfoBar.Dock = DockStyle.Bottom;
            accountInfoBar.Height = 36;
            accountInfoBar.Padding = new Padding(3, 1, 0, 0);
            Controls.Add(accountInfoBar);
            accountInfoBar.SendToBack();
            panelLink = new AccountPhoneDealCheckControl();
            panelLink.Dock = DockStyle.Fill;
            accountInfoBar.Controls.Add(panelLink);
            if (FeatureToggles != null)
            {
                // The same two-permission rule as in ReInitialize, applied once at build time when
                // feature toggles exist.
                accountInfoBar.Visible = panelLink.CheckVisible = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PHONEDEALER") && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_USERSADMIN", null);
            }
            BuildPopupMenu(false);
            // Limits the panel size to 410 by 450.
            SetSizeLimited(410, 450);
            PositionOnOwner();

            PositionStore.Dock = DockStyle.Fill;
            this.Controls.Add(PositionStore);

            ProcessHotkeysMenu();
            HelpTopic = "accountsPanel.helpIndex";
            ThemeChanged();
        }

        #region Handlers

        /// <summary>
        /// Moving between child controls raises MouseLeave on the child; the panel's own leave is
        /// raised only when the cursor is really outside the panel.
        /// </summary>
        private void MainPanelGrid_MouseLeave(object sender, EventArgs e)
        {
            if (!FormMouseHelper.IsCursorInside(this))
            {
                OnMouseLeave(e);
            }
        }

        private string AccountDetailsPanel_OnLocalizeGroup(string groupValue)
        {
            return global::Charting.Localization2.Translate(groupValue);
        }

        private void AssetComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores changes made by code while the guard is raised, and items whose value is not
            // a string asset name.
            if (!isPopulateToolBar && toolStripComboBoxAsset.SelectedItem is Utils.ComboItem && ((Utils.ComboItem)toolStripComboBoxAsset.SelectedItem).value is string)
            {
                SelectedAsset = global::Charting.UserSession.Current.DCache.FindAssetByName((string)((Utils.ComboItem)toolStripComboBoxAsset.SelectedItem).value);
            }
        }

        /// <summary>
        /// Turning linking off first broadcasts the "all accounts" item while the flag is still on,
        /// so linked panels are released before the shared flag changes. Turning it on broadcasts
        /// the current account after the flag is set. Every linked panel in every workspace is then
        /// refreshed, and focus goes back to the table.
        /// </summary>
        private void ToggleLinkButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!linkButton.Checked)
            {
                AccountLinking_Out(AccountLookup2.AllAccountItem.ToList());
            }
            IsAccountLinking = linkButton.Checked;
            if (IsAccountLinking)
            {
                AccountLinking_Out(GetLinkingAccount());
            }
            RefreshLinkedAccounts();
            PositionStore.Focus();
        }

        /// <summary>
        /// оповестить остальные панели что изменился аккаунт
        /// </summary>
        internal static void RefreshLinkedAccounts() {
            // Collects the panels of every workspace together with the main form's registered
            // items, and notifies only those that are account-linked.
            var totalForms = new List<ApplicationPanelBase>();
            foreach (DockPanel windowsPanel in TalnoNor.Workspaces.WorkspaceManager.Instance.Workspaces) {
                foreach (ApplicationPanelBase form in windowsPanel.Panels) {
                    totalForms.Add(form);
                }
            }
            totalForms.AddRange(MainFormBase.registeredItems);

            for (int i = 0; i < totalForms.Count; i++) {
                if (totalForms[i].IsAccountLinked) {
                    ApplicationPanelBase.OnMenuDropDownChanged(totalForms[i], null);
                }
            }
        }
        #endregion Handlers

        /// <inheritdoc />
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            if (selectAccount != null)
            {
                selectAccount.ThemeChanged();
            }

            if (panelLink != null)
            {
                panelLink.ThemeChanged();
            }

            var theme = AppContext2.Instance.ThemeColors;

            if (accountInfoBar != null)
            {
                accountInfoBar.BackColor = theme.Colors.Window_BackgroundColor;
            }

            if (linkButton != null)
            {
                // The link button takes a standard style with the theme's account icons for
                // normal, hover, pressed and disabled, and separate icons for checked states; only
                // hover changes the background color.
                var style = AdvancedControls.ButtonStyleMap.FromStyle(AdvancedButtonStyle.Standard);

                var accountDefault = theme.GetBitmap("components.window_header.account_default.png", ThemeImageScale.DPI100);
                var accountHover = theme.GetBitmap("components.window_header.account_hover.png", ThemeImageScale.DPI100);
                var accountDisabled = theme.GetBitmap("components.window_header.account_disabled.png", ThemeImageScale.DPI100);
                var accountPressed = theme.GetBitmap("components.window_header.account_pressed.png", ThemeImageScale.DPI100);
                var accountChecked = theme.GetBitmap("components.window_header.account_checked.png", ThemeImageScale.DPI100);
                var accountCheckedHover = theme.GetBitmap("components.window_header.account_checked_hover.png", ThemeImageScale.DPI100);
                style.SetImages(accountDefault, accountHover, accountPressed, accountDisabled);
                style.SetCheckImages(accountChecked, accountCheckedHover, accountChecked, accountChecked);

                var defaultBackColor = theme.Colors.Window_BackgroundColor;
                var hoverBackColor = theme.Colors.Button_Toolbar_BackgroundHoverColor;

                style.SetBackColor(defaultBackColor, hoverBackColor, defaultBackColor, defaultBackColor);
                style.SetCheckBackColor(defaultBackColor, hoverBackColor, defaultBackColor, defaultBackColor);

                linkButton.ApplyStyles(style);
            }
        }

        public override string PanelHeader => global::Charting.Localization2.Translate("panel.AccountDetailsPanel");

        /// <summary>
        /// Loads data once the panel is in the Loaded state. A login restored from saved properties
        /// takes priority over the static pending login, which is resolved through the account
        /// cache when possible and otherwise used as given. Both are cleared after selection, so a
        /// login is applied only once. Without a selector, the grid shows the current account on
        /// its default balance. The link button is then synced with the shared flag and the event
        /// subscription is moved to the shown account.
        /// </summary>
        public override void populate() {
            base.populate();

            if (m_panelMode != PanelState.Loaded) {
                return;
            }
            if (selectAccount != null)
                selectAccount.PopulateUsers(com.TalnoNor.Trading.cache.Account.GetAccountsNames(selectAccount.SelectedAccounts), true);
            if (panelLink != null && panelLink.CheckVisible)
            {
                panelLink.ReloadUsers();
            }
            string link;
            if (string.IsNullOrEmpty(mAccountLoginSelected))
            {
                link = global::Charting.UserSession.Current.GetAccountCache().GetByAccountLogin(PendingAccountLogin)?.AccountLogin ?? PendingAccountLogin;
            }
            else
            {
                link = mAccountLoginSelected;
            }

            if (!string.IsNullOrEmpty(link))
            {
                SelectAccountByLogin(link);
                PendingAccountLogin = mAccountLoginSelected = null;
            }
            if (selectAccount == null)
            {
                if (global::Charting.UserSession.Current?.DCache?.GetUsers().GetCurrentUser() != null)
                {
                    var acc = global::Charting.UserSession.Current.GetAccountCache().GetCurrentAccount();
                    if (acc.assetBalanceDefault != null)
                    {
                        var accountDetailCur = new AccountRow(acc, global::Charting.AppContext.Instance.GetSettings(), acc.assetBalanceDefault, acc.assetBalanceDefault.Asset);
                        // Replaces the row list directly with the current account; a current
                        // account without a default balance leaves the previous rows in place.
                        anyj.Value = new List<AccountRow> { accountDetailCur };
                    }
                    populateToolBar();
                }
            }
            if (linkButton != null)
                linkButton.Checked = IsAccountLinking;
            UpdateAccountCurrenciesAndItems(GetAccount());
        }


        public override string ToString()
        {
            return "ACCOUNTDETAILSPANEL";
        }

        /// <summary>
        /// Detaches the selector handler and the asset-balance subscription before the base
        /// teardown, so neither the selector nor the account keeps a reference to this panel.
        /// </summary>
        public override void destroy()
        {
            if (selectAccount != null)
            {
                selectAccount.UserChanged -= OnSelectedAccountChanged;
            }
            UpdateAccountCurrenciesAndItems(null);
            if (panelLink != null) {
                panelLink.DetachEvents();
                panelLink = null;
            }
            base.destroy();
        }

        /// <summary>
        /// Gets properties for panel.
        /// </summary>
        /// <returns>array of properties</returns>
        public override ArrayList Properties
        {
            get
            {
                ArrayList props = base.Properties;
                PropertyItem.RemoveProperty(props, "property.AutoSort");
                PropertyItem.RemoveProperty(props, "sortLocked");
                foreach (var item in accountDinamicProperties.Values)
                {
                    var key = item.Id;
                    props.Add(new PropertyItem(key, accountDinamicProperties[key].Properties, ComplexPropertyType, "property.hidden"));
                }
                if (selectAccount != null)
                {
                    props.Add(new PropertyItem("selectedAccount", selectAccount.AccountLookup.SelectedItem, AccountPropertyType, "property.hidden"));
                }
                return props;
            }
            set
            {
                base.Properties = value;
            }
        }


        /// <summary>
        /// Restores panel from the list of properties.
        /// </summary>
        /// <param name="properties">array of properties</param>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            foreach (var item in accountDinamicProperties.Values)
            {
                var key = item.Id;
                PropertyItem accountC = PropertyItem.Find(properties, key);
                if (accountC != null)
                {
                    VerticalPanelDataProviderItem verticalPanelDataProviderItemData;
                    if (accountC.TypeCode == ComplexPropertyType)
                    {
                        verticalPanelDataProviderItemData = new VerticalPanelDataProviderItem((ArrayList)accountC.Value);
                    }
                    else
                    {
                        verticalPanelDataProviderItemData = PropertySerializer.Deserialize(accountC.Value.ToString()) as VerticalPanelDataProviderItem;
                    }
                    accountDinamicProperties[key].Apply(verticalPanelDataProviderItemData);

                }
            }
            PropertyItem accountSelectedGroup = PropertyItem.Find(properties, "selectedAccount");
            if (accountSelectedGroup != null)
            {
                mAccountLoginSelected = accountSelectedGroup.Value.ToString();
            }
        }

        /// <summary>
        /// Empty override, so this panel does not show the base class's popup.
        /// </summary>
        public override void show_Popup(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Exports the table as CSV; printing is offered only when the print menu item is not
        /// hidden and printing is allowed for the panel.
        /// </summary>
        protected override void ShowExportScreen(object sender, System.EventArgs e)      
        {
            App.MutualClosing.ExportHelper.ShowExportDialog(App.MutualClosing.ExportStructureType.csv, PositionStore, VisName, this, MainForm.Instance, !Localizer.IsHidden("panel.menu.Print") && AllowPrintMenuPoint);
        }

        /// <summary>
        /// Always refuses to close; Escape in OnKeyDown hides the panel instead.
        /// </summary>
        public override bool CanClose()
        {   
            return false;
        }

        /// <summary>
        /// Process Esc key to close window.
        /// </summary>
        /// <param name="e">Info about key</param>
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                Visible = false;
            }
        }

        /// <summary>
        /// The flag is cleared before ReInitialize runs, so an event that arrives during the
        /// rebuild sets it again and triggers another pass on the next call. Visible panels refresh
        /// their items on every call, dirty or not.
        /// </summary>
        public void UpdateIfNeeded()
        {
            if (needUpdateValues)
            {
                needUpdateValues = false;
                ReInitialize();
            }
            if (Visible)
            {
                UpdateItemsAsync();
            } 
        }

        /// <summary>
        /// Runs on the UI thread, queuing itself with BeginInvoke when called elsewhere, which
        /// OnIsAllowedChanged may do. For a plain company, linking is forced on and the button
        /// disabled; setting Checked raises the button's handler, which starts linking. Exceptions
        /// are swallowed, so a missing button does not stop the caller.
        /// </summary>
        private void UpdateAvailableFeatures()
        {
            try
            {
                if (ComboBoxHelper.UiThreadControl.InvokeRequired)
                {
                    ComboBoxHelper.UiThreadControl.BeginInvoke((Action)(() =>
                    {
                        UpdateAvailableFeatures();
                    }));
                    return;
                }
                if (CompanyInfo.IsCompanyPlain())
                {
                    linkButton.Checked = true;
                    linkButton.Enabled = false;
                }
                else
                {
                    linkButton.Enabled = true;
                }
            }
            catch
            {
            } 
        }

        /// <summary>
        /// Disposes the designer component container when disposing is true and then lets the base
        /// class release the panel's controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
