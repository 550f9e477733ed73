using System.ComponentModel;

namespace OrderTypes
{
    /// <summary>
    /// Why risk management stopped trading on an account (the reason that goes with
    /// TradingStatus.Disabled). The descriptions are the localization keys AccountStatusText shows.
    /// </summary>
    public enum RiskStatusReason
    {
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.None")]
        None = 0,
        [Description("panel.accounts.accountDetails.RiskManagement.Trading.Daily loss limit reached")]
        DailyLimit = 1,
        [Description("panel.accounts.accountDetails.RiskManagement.Trading.Max day volume  reached")]
        MaxDayVolume = 2,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Weekly lost limit reached")]
        WeeklyLimit = 3,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Max trailing drawdown was reached")]
        MaxTrailingLimit = 4,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Unrealized loss limit reached")]
        MaxUnrealizedLossLimit = 5,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Max daily profit reached")]
        MaxDailyProfit = 6,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Max drawdown level was reached")]
        MaxDrawDownLevel = 7,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.The maximum number of orders per day was reached")]
        MaxOrdersPerDay = 8,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Max relative drawdown level was reached")]
        MaxRelativeDrawDownLevel = 9
    }
}
