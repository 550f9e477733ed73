using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Alerts;
using com.TalnoNor.Trading.cache.Comissions;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using OrderTypes;
using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// A trading account of one connection. The account cache creates it from the first account
    /// message (code 14) and refreshes it with FillAccount on every later one. Money figures live
    /// in its asset balances: one per asset for a multi-asset account, and assetBalanceDefault (in
    /// the account currency) for the others. The order cache writes the open-position totals
    /// (Profit, OpenPosNumber ...) on each recalculation, and the data cache links the plans
    /// (commission, spread, risk, swap, cross rates, charging) by their ids.
    /// </summary>
    [Serializable]
    public partial class Account : DataCacheBusinessObject
    {
        /// <summary>
        /// Separator of the account lists that GetAccountsNames writes and GetAccountsFromNames
        /// reads.
        /// </summary>
        public const char AccountsSeparator = ',';

        private static Func<Account, string, Dictionary<string, string>> accountDetailsBuilder;

        private string accountId = string.Empty;
        private string accountLogin = string.Empty;
        private string currency = string.Empty;
        private AssetBalance assetBalanceDefaultValue;
        private readonly Dictionary<int, AssetBalance> assetBalancesValue = new Dictionary<int, AssetBalance>();
        private readonly Dictionary<string, ExposureEntry> exposures = new Dictionary<string, ExposureEntry>();

        public User User;
        public AccountType AccountType;
        public AccountVisibility AccountVisibilityFlag;
        public TradingStatus AccountTradeStatus;
        public RiskStatusReason StopTradingReason;
        public List<string> AssetSharesNames;
        public Dictionary<string, string> ExtendedFields = new Dictionary<string, string>();

        /// <summary>
        /// The account's volume limits per instrument type (null when it has none); set from the
        /// risk rules after the data has loaded (InstrumentTypeVolumeLimit.ApplyPropertiesToAccounts).
        /// </summary>
        public InstrumentTypeVolumeLimit InstrumentTypeVolumeLimit { get; set; }
        public Dictionary<string, ValueInfoItem> AccountAdditionalInfo = new Dictionary<string, ValueInfoItem>();
        public InstrumentTypeEnum PrefferedInstrumentType = InstrumentTypeEnum.UNKNOWN;
        public string LockedBy = string.Empty;
        public bool IsMasterAccount;

        /// <summary>
        /// The fund kind of a master account (0 an opened fund, 1 a closed fund, as the account
        /// snapshot's FUND_TYPE gives it); -1 marks an account built from an omnibus entry; null
        /// for an ordinary account.
        /// </summary>
        public int? FundType;
        public bool IsAccountForSpreadPanel;
        public Account LinkedAccount;
        public List<string> allowedRoutes = new List<string>();

        public int CommisionId = -1;
        public int CommisionId2 = -1;
        public int CommisionId3 = -1;
        public int SpreadPlanId = -1;
        public long CrossratesPlanId = -1;
        public long RiskPlanId = -1;
        public long SwapPlanId = -1;
        public long ChargingPlanId = -1;
        public long CustodialPlanId = -1;
        public long InterestsOnBalancePlanId = -1;
        public CommissionPlan CommissionPlan;
        public CommissionPlan CommissionPlan2;
        public CommissionPlan CommissionPlan3;
        public SpreadPlan SpreadPlan;
        public CrossratesPlan CrossratesPlan;
        public RiskPlan RiskPlan;
        public AccountInfo SwapPlan;
        public SequencedState ChargingPlan;

        public double? LossLimitPerTrade;
        public double MaxDailyLossLimit = -1;
        public double? MaxDrawDownLevel;
        public double? MaxRelativeDrawDownLevel;
        public double MaxOrderAmount = -1;
        public double WarningLevel = double.NaN;
        public double MarginLevel = double.NaN;
        public double TradingLevel = double.NaN;

        // Written by the order cache from the open positions and orders of the account.
        public double Profit;
        public double OnlyProfit;
        public double OnlyLoss;
        public double OnlyProfitForWithdrawalAvailable;
        public double ProfitBase;
        public double? ProfitNet;
        public double? ProfitNetBase;
        public int OpenPosNumber;
        public int OpenOrdNumber;
        public double BlockedForStocksAccountCurrency;
        public double BlockedForStocks;
        public double StockValue;
        public double OptionValue;
        public double OptionPremium;
        public double PositionsValue;

        /// <summary>
        /// Raised after FillAccount and after OnUpdate.
        /// </summary>
        public event Action Update;

        /// <summary>
        /// Raised when a new external risk (an additional-info key) appears on one of the balances.
        /// </summary>
        public event Action<Asset> OnUpdateInfoData;

        /// <summary>
        /// Raised when the asset balances were built anew.
        /// </summary>
        public event Action<Account> OnReinitializeAssetBalance;

        public Account(DataCache2 dataCache) : base(dataCache)
        {
            statistics = new AccountOperationStatistics(this);
        }

        [NonSerialized]
        private AccountOperationStatistics statistics;

        /// <summary>
        /// The day's profit target and operation sums of the account.
        /// </summary>
        public AccountOperationStatistics Statistics
        {
            get { return statistics ?? (statistics = new AccountOperationStatistics(this)); }
        }

        public override string Id => accountId;

        public string AccountId
        {
            get { return accountId; }
            set { accountId = value ?? string.Empty; }
        }

        /// <summary>
        /// The account name the user sees; it falls back to the id.
        /// </summary>
        public string AccountLogin
        {
            get { return string.IsNullOrEmpty(accountLogin) ? accountId : accountLogin; }
            set { accountLogin = value; }
        }

        public string UserLogin => User?.Login ?? string.Empty;

        public string UserID => User?.Id;

        public string Email => User?.Email ?? string.Empty;

        public string FirstName => User?.FirstName ?? string.Empty;

        public string LastName => User?.LastName ?? string.Empty;

        public bool LockedBySomebody => !string.IsNullOrEmpty(LockedBy);

        /// <summary>
        /// The account currency: the one its message names, or else the asset of its default balance (the account
        /// message names none). Accounts of a currency pair override it.
        /// </summary>
        public virtual string Currency
        {
            get { return currency.Length > 0 || assetBalanceDefaultValue?.Asset == null ? currency : assetBalanceDefaultValue.Asset.Name; }
            set { currency = value ?? string.Empty; }
        }

        public virtual bool HaveDifferentCurrencies => false;

        /// <summary>
        /// Decimal places of the account currency.
        /// </summary>
        public int point => assetBalanceDefault?.Asset?.Point ?? 2;

        /// <summary>
        /// The balance in the account currency. Until the server names that asset it is an empty
        /// balance, so every figure reads 0 (also after it is set to null, as a back test does
        /// before it gives its account the run's assets).
        /// </summary>
        public AssetBalance assetBalanceDefault
        {
            get
            {
                if (assetBalanceDefaultValue == null)
                    assetBalanceDefaultValue = new AssetBalance(this, true);
                return assetBalanceDefaultValue;
            }
            set
            {
                assetBalanceDefaultValue = value;
            }
        }

        /// <summary>
        /// The balances of the account by asset id.
        /// </summary>
        public Dictionary<int, AssetBalance> assetBalances => assetBalancesValue;

        public List<AssetBalance> GetAssetBalances()
        {
            lock (assetBalancesValue)
            {
                return assetBalancesValue.Values.ToList();
            }
        }

        public AssetBalance GetAssetBalanceByName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            lock (assetBalancesValue)
            {
                return assetBalancesValue.Values.FirstOrDefault(b => b.Asset != null && b.Asset.Name == name);
            }
        }

        /// <summary>
        /// The balance an order on the instrument pays from: for a multi-asset account the balance
        /// of the asset the data cache names for that side (Exp2 for a buy or a derivative, Exp1
        /// for a sell); otherwise, or when the account holds no such asset, the default balance.
        /// </summary>
        public AssetBalance GetAssetBalanceCorrect(IInstrument instrument, bool isBuy)
        {
            if (AccountType == AccountType.MultiAsset && FDataCache != null)
            {
                Asset asset = FDataCache.FindAssetForInstrument(instrument, isBuy);
                AssetBalance balance = asset != null ? GetAssetBalanceByName(asset.Name) : null;
                if (balance != null)
                    return balance;
            }
            return assetBalanceDefault;
        }

        /// <summary>
        /// The exposure (shares held) of one asset, as the account message lists them.
        /// </summary>
        public ExposureEntry GetAssetDataInfoByName(string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
                return null;
            lock (exposures)
            {
                exposures.TryGetValue(assetName, out ExposureEntry entry);
                return entry;
            }
        }

        /// <summary>
        /// The balance of the default asset; set directly only for a virtual account (a backtest
        /// seeds it with the initial balance).
        /// </summary>
        public double Balance
        {
            get { return assetBalanceDefault.Balance; }
            set { assetBalanceDefault.Balance = value; }
        }

        public double BalanceCrossPrice => assetBalanceDefault.BalanceCrossPrice;

        public double BalancePlusAllRisks => assetBalanceDefault.BalancePlusAllRisks;

        public double BalancePlusAllRisksCrossPrice => assetBalanceDefault.BalancePlusAllRisks * getCrossPrice();

        public double CurrentBalance => assetBalanceDefault.Balance + Profit;

        public double CurrentBalanceCrossPrice => CurrentBalance * getCrossPrice();

        public double MarginAvailable => assetBalanceDefault.AvailableMargin;

        public double TodayFees => assetBalanceDefault.TodayFees;

        public double TodayRealizedPNL => assetBalanceDefault.TodayRealizedPNL;

        public double TodayGrossPNL => assetBalanceDefault.TodayGrossPNL;

        public double TodayGrossPNLCrossPrice => assetBalanceDefault.TodayGrossPNLCrossPrice;

        public int? TodayTrades => assetBalanceDefault.TodayTrades;

        public double StockOrdersReq => assetBalanceDefault.StockOrdersReq;

        public double StockOrdersReqCrossPrice => assetBalanceDefault.StockOrdersReq * getCrossPrice();

        public double StockValueCrossPrice => StockValue * getCrossPrice();

        public double WithdrawalAvailable => (double)assetBalanceDefault.WithdrawalAvaliable(this);

        /// <summary>
        /// Rate of the account currency to the base currency of the connection; 1 when the account
        /// currency is not known.
        /// </summary>
        public double getCrossPrice()
        {
            if (FDataCache == null || string.IsNullOrEmpty(Currency))
                return 1;
            return FDataCache.CrossPrices.GetCrossPrice(Currency, AlertLevel.LAST);
        }

        /// <summary>
        /// A money amount in the account currency, cut (not rounded) to its decimal places.
        /// </summary>
        public string formatTruncatePrice(double value)
        {
            if (assetBalanceDefault.Asset != null)
                return assetBalanceDefault.formatTruncatePrice(value);
            if (double.IsNaN(value))
                value = 0;
            return Utils.TruncateDecimals(value, point).ToString("N" + point) + (string.IsNullOrEmpty(Currency) ? string.Empty : " " + Currency);
        }

        public bool IsRouteAllowed(string routeName)
        {
            return allowedRoutes.Count == 0 || allowedRoutes.Contains(routeName);
        }

        /// <summary>
        /// Copies the account message onto the account. The message carries (by its field names):
        /// OrderId the account id, ClientReference the account name, Currency, AccountKind the
        /// account type, Details the visibility flags, Scale the trading status, Side the reason
        /// risk management stopped trading, Tags the names of the asset shares, Executions the
        /// share exposures, Positions the asset balances, Attributes the extended fields, and
        /// Priority, Depth, SequenceNumber, ExecutionId, Deadline, ReceivedTime and ExpiryTime the
        /// ids of the commission, spread, risk, swap, cross-rate, charging and custodial plans, and
        /// Timestamp the id of the interest-on-balance plan.
        /// The user fields are the account cache's.
        /// </summary>
        public void FillAccount(TradingRequestMessage message)
        {
            if (!string.IsNullOrEmpty(message.OrderId))
                AccountId = message.OrderId;
            AccountLogin = message.ClientReference;
            // The stream the account came from (cluster node) is where its orders are sent.
            if (!string.IsNullOrEmpty(message.ClusterNode))
                ClusterNode = message.ClusterNode;
            if (message.Currency != null)
                Currency = message.Currency;
            if (message.AccountKind.HasValue)
                AccountType = message.AccountKind.Value;
            AccountVisibilityFlag = message.Details;
            if (message.Scale.HasValue)
                AccountTradeStatus = (TradingStatus)message.Scale.Value;
            if (message.Side.HasValue)
                StopTradingReason = message.Side.Value;
            if (message.Tags != null)
                AssetSharesNames = new List<string>(message.Tags);
            if (message.Attributes != null)
                ExtendedFields = new Dictionary<string, string>(message.Attributes);
            if (message.Priority.HasValue)
                CommisionId = message.Priority.Value;
            if (message.Depth.HasValue)
                SpreadPlanId = message.Depth.Value;
            if (message.SequenceNumber.HasValue)
                RiskPlanId = message.SequenceNumber.Value;
            if (message.ExecutionId.HasValue)
                SwapPlanId = message.ExecutionId.Value;
            if (message.Deadline.HasValue)
                CrossratesPlanId = message.Deadline.Value;
            if (message.ReceivedTime.HasValue)
                ChargingPlanId = message.ReceivedTime.Value;
            if (message.ExpiryTime.HasValue)
                CustodialPlanId = message.ExpiryTime.Value;
            if (message.Timestamp.HasValue)
                InterestsOnBalancePlanId = message.Timestamp.Value;
            if (message.TradingLevel.HasValue)
                TradingLevel = message.TradingLevel.Value;
            if (message.WarningLevel.HasValue)
                WarningLevel = message.WarningLevel.Value;
            if (message.MarginLevel.HasValue)
                MarginLevel = message.MarginLevel.Value;
            if (message.MaxDailyLossLimit.HasValue)
                MaxDailyLossLimit = message.MaxDailyLossLimit.Value;
            if (message.LossLimitPerTrade.HasValue)
                LossLimitPerTrade = message.LossLimitPerTrade;
            if (message.MaxDrawdownLevel.HasValue)
                MaxDrawDownLevel = message.MaxDrawdownLevel;
            if (message.Executions != null)
                FillExposures(message.Executions);
            if (message.Positions != null)
                FillBalances(message.Positions);
            Update?.Invoke();
        }

        private void FillExposures(List<App.Alerts.AlertLevel> items)
        {
            lock (exposures)
            {
                foreach (App.Alerts.AlertLevel item in items)
                {
                    if (string.IsNullOrEmpty(item.Label))
                        continue;
                    if (!exposures.TryGetValue(item.Label, out ExposureEntry entry))
                        exposures[item.Label] = entry = new ExposureEntry { AssetName = item.Label };
                    // The decoder's values are the share's today traded quantity (FirstValue), its quantity at
                    // the start of the day (SecondValue) and the start-of-day quantity margin may use (ThirdValue).
                    entry.Amount = item.SecondValue;
                    entry.Threshold = item.ThirdValue;
                    entry.Adjustment = item.FirstValue;
                    entry.SwitchMode = item.Category;
                    entry.ViewMode = item.Kind;
                }
            }
        }

        /// <summary>
        /// One balance message per asset (its id in Mode). The balance of the account currency
        /// also becomes assetBalanceDefault.
        /// </summary>
        private void FillBalances(List<AlertSettings2> items)
        {
            bool created = false;
            lock (assetBalancesValue)
            {
                foreach (AlertSettings2 item in items)
                {
                    if (!assetBalancesValue.TryGetValue(item.Mode, out AssetBalance balance))
                    {
                        balance = new AssetBalance(this);
                        balance.Asset = FDataCache?.FindAsset(item.Mode);
                        assetBalancesValue[item.Mode] = balance;
                        created = true;
                    }
                    balance.FillByMessage(item);
                    if (balance.Asset != null && balance.Asset.Name == Currency)
                        assetBalanceDefaultValue = balance;
                }
                if ((assetBalanceDefaultValue == null || assetBalanceDefaultValue.IsEmpty) && assetBalancesValue.Count == 1)
                    assetBalanceDefaultValue = assetBalancesValue.Values.First();
            }
            if (created)
                OnReinitializeAssetBalance?.Invoke(this);
        }

        /// <summary>
        /// Called by a balance when the server sent an external risk it did not have before.
        /// </summary>
        public void OnUpdateAssetExternalRisks(Asset asset)
        {
            OnUpdateInfoData?.Invoke(asset);
        }

        public void OnUpdate()
        {
            Update?.Invoke();
        }

        public double GetInterestByAsset(Asset asset)
        {
            if (asset == null || FDataCache == null)
                return 0;
            InterestTracker plan = FDataCache.fundamentalInfos[InterestsOnBalancePlanId] as InterestTracker;
            return plan != null ? plan.GetInterest(asset.Id) : 0;
        }

        public List<Account> ToList()
        {
            return new List<Account> { this };
        }

        public override string ToString()
        {
            return AccountLogin;
        }

        /// <summary>
        /// The function that builds the account details table (name to value) for the scripting
        /// API and the account panels; the main window sets it.
        /// </summary>
        public static void InitializeAccountDetailsInfo(Func<Account, string, Dictionary<string, string>> builder)
        {
            accountDetailsBuilder = builder;
            AccountStatusText.SetAccountInfoProvider(builder);
        }

        public static Account GetFirstAccount(IEnumerable accounts)
        {
            if (accounts == null)
                return null;
            foreach (object item in accounts)
            {
                if (item is Account account)
                    return account;
            }
            return null;
        }

        /// <summary>
        /// The account the panels start with: the one selected in the settings, else the first of
        /// the current connection.
        /// </summary>
        public static Account GetDefaultAccout()
        {
            TradeApplication app = TradeApplication.Instance;
            Account selected = app?.Session?.SelectedAccount;
            if (selected != null)
                return selected;
            return app?.TradeManager?.DCache?.AccountCache.GetAccounts().FirstOrDefault();
        }

        /// <summary>
        /// True when the accounts are the "All" item of an account lookup (an account with no
        /// data cache and the login "All") or every account of their connection.
        /// </summary>
        public static bool IsAllLookupAccount(IEnumerable accounts)
        {
            List<Account> list = accounts?.OfType<Account>().ToList();
            if (list != null && list.Count == 1 && list[0].FDataCache == null && list[0].AccountLogin == "All")
                return true;
            if (list == null || list.Count == 0 || list[0].FDataCache == null)
                return false;
            List<Account> all = list[0].FDataCache.AccountCache.GetAccounts();
            return all.Count > 0 && all.All(list.Contains);
        }

        public static bool IsAllLookupAccount(Account account)
        {
            return account != null && IsAllLookupAccount(account.ToList());
        }

        public static bool IsEqualLists(IEnumerable first, IEnumerable second)
        {
            List<Account> a = first?.OfType<Account>().ToList() ?? new List<Account>();
            List<Account> b = second?.OfType<Account>().ToList() ?? new List<Account>();
            return a.Count == b.Count && a.All(b.Contains);
        }

        public static string GetAccountsNames(IEnumerable accounts)
        {
            if (accounts == null)
                return string.Empty;
            return string.Join(AccountsSeparator.ToString(), accounts.OfType<Account>().Select(a => a.AccountId));
        }

        public static List<Account> GetAccountsFromNames(string names)
        {
            List<Account> result = new List<Account>();
            DataCache2 cache = TradeApplication.Instance?.TradeManager?.DCache;
            if (string.IsNullOrEmpty(names) || cache == null)
                return result;
            foreach (string name in names.Split(AccountsSeparator))
            {
                Account account = cache.AccountCache.FindAccountByFullName(name.Trim());
                if (account != null && !result.Contains(account))
                    result.Add(account);
            }
            return result;
        }
    }
}
