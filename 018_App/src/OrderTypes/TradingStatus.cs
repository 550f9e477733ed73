using System.ComponentModel;

namespace OrderTypes
{
    /// <summary>
    /// Trading status of an account as the server sends it. The descriptions are the localization
    /// keys AccountStatusText shows.
    /// </summary>
    public enum TradingStatus
    {
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Active")]
        AllowedTrading = 0,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Closed")]
        Closed = 1,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Suspend")]
        ReadOnly = 2,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Auto closed")]
        AutoClosed = 3,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Disabled by risk rules")]
        Disabled = 4,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.FinraDayTraderStatus")]
        FinraDayTraderStatus = 5,
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.LiquidationOnlyStatus")]
        LiquidationOnlyStatus = 6,
        /// <summary>
        /// Read-only with trading blocked (TradeAllowance's list check lets it through like
        /// ReadOnly, the single-account check does not); shown with ReadOnly's text.
        /// </summary>
        [Description("panel.accounts.accountDetails.RiskManagement.TradingStatus.Suspend")]
        ReadonlyBlocked = 7
    }
}
