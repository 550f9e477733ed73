/*
 * Portfolio metrics with implicit codes 0 to 9 in declaration order, each carrying a Description
 * key of the form Portfolio.PortfolioMetrics plus its name. The first six take 0 to 5 and the four
 * default-card metrics follow from 6; since the codes are positional, inserting a member anywhere
 * before the end renumbers every later one and changes what a saved number refers to.
 */
using System.ComponentModel;

namespace com.TalnoNor.Trading.commons.cache.PortfolioManagement
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum PortfolioMetrics
    {
        /// <summary>
        /// InvestedAmount is 0 and so the default value of the type.
        /// </summary>
        [Description("Portfolio.PortfolioMetrics.InvestedAmount")]
        InvestedAmount,
        
        [Description("Portfolio.PortfolioMetrics.PortfolioBalance")]
        PortfolioBalance,
        
        [Description("Portfolio.PortfolioMetrics.HoldingPeriodRateOfReturn")]
        HoldingPeriodRateOfReturn,
        
        [Description("Portfolio.PortfolioMetrics.BestMonth")]
        BestMonth,
        
        [Description("Portfolio.PortfolioMetrics.WorstMonth")]
        WorstMonth,
        
        [Description("Portfolio.PortfolioMetrics.MaxDrawdown")]
        MaxDrawdown,
        // The metrics panel's default cards: portfolio growth, realized gain/loss, dividend yield, market and
        // cash value.
        [Description("Portfolio.PortfolioMetrics.PortfolioGrowth")]
        PortfolioGrowth,
        [Description("Portfolio.PortfolioMetrics.RealizedGainLoss")]
        RealizedGainLoss,
        [Description("Portfolio.PortfolioMetrics.DividendYield")]
        DividendYield,
        [Description("Portfolio.PortfolioMetrics.MarketCashValue")]
        MarketCashValue
    }
}
