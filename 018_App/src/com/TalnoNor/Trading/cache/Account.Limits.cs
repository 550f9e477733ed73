namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The account's risk limits, fund capital and day counters as the accounts table shows them.
    /// A limit of -1 is not set (the table shows it blank).
    /// </summary>
    public partial class Account
    {
        public double MaxUrealizedLossLimit = -1;
        public double MaxWeeklyLossLimit = -1;
        public double MaxPendingOrdersValue = -1;
        public double TotalMaxPositionsQty = -1;
        public double? MaxOrderCapital;
        public int MaxPositions = -1;
        public int MaxPendingOrders = -1;
        public int MaxOrdersPerDay = -1;

        public bool IntradayRiskManagement;
        public bool AllowTradingOnPrepostMarket;

        /// <summary>Flagged as a pattern day trader, and whether the protection against it is on.</summary>
        public bool DayTraderPattern;
        public bool DayTraderPatternProtection;
        public int AvailableDayTrades;

        /// <summary>An investor account of a fund, with the fund capital it started with and has now.</summary>
        public bool IsInvestor;
        public double StartPammCapital;
        public double CurrPammCapital;
        public double StartPammCapitalCrossPrice => StartPammCapital * getCrossPrice();
        public double CurrPammCapitalCrossPrice => CurrPammCapital * getCrossPrice();

        public string TelephoneNumber = string.Empty;

        /// <summary>Demo or live (unset until known).</summary>
        public AccountSeal Type = AccountSeal.Uncpecified;

        /// <summary>The name of the user the account belongs to.</summary>
        public string Owner => User?.Name ?? string.Empty;

        /// <summary>The trailing drawdown level of the main balance; -1 while none is set.</summary>
        public double TrailingDrawdownLevel => assetBalanceDefault?.TrailingDrawdownLevel ?? -1;
        public double CurrentDailyLoss => assetBalanceDefault?.CurrentDailyLoss ?? 0;
        public double CurrentWeeklyLoss => assetBalanceDefault?.CurrentWeeklyLoss ?? 0;
        public double CurrentDailyProfit => assetBalanceDefault?.TodayRealizedPNL ?? 0;

        /// <summary>The interests-on-balance plan of the account (null until the connection sent it).</summary>
        public OrderTypes.InterestTracker interestPlan => FDataCache?.fundamentalInfos[InterestsOnBalancePlanId] as OrderTypes.InterestTracker;
        public double CurrentTotalPositionQty;
        public int CurrentOrdersCountPerDay;
    }
}
