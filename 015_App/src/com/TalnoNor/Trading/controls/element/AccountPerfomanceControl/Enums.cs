/*
 * Names the groups of the account performance view and the figures it can show. The figures run as
 * summary values, then trade counts and extremes, then drawdowns, then extra rows.
 */
using System.Reflection;
using com.TalnoNor.Trading.gui.element;
using com.TalnoNor.Trading.controls.element.Scalper.Renderers;
using com.TalnoNor.Trading.controls.element.PositionInfoControl;
using System.Windows.Forms;

namespace com.TalnoNor.Trading.controls.element.AccountPerfomanceControl
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AccountPerfomanceGroupType
    {
        /// <summary>
        /// Unknown is 0, so an unset group reads as Unknown.
        /// </summary>
        Unknown,
        CumulativePL,
        TradesPopulation,
        DrawDowns
    }

    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AccountPerfomanceDataType
    {
        /// <summary>
        /// Values are implicit ordinals: NetPL is 0, TradesLoss 7 and DrawdownsMaximal 15.
        /// Inserting a member shifts every later number, which matters wherever a value is kept as
        /// an int.
        /// </summary>
        NetPL,
        ProfitFactor,
        Fee,
        ExpectedPayoff,
        RecoveryFactor,
        SharpeRatio,
        WinLossRatio,

        TradesLoss,
        TradesWin,
        TradesAverageLoss,
        TradesAverageWin,
        TradesMaxConsecutiveLoss,
        TradesMaxConsecutiveWin,
        TradesLargestLoss,
        TradesLargestWin,

        DrawdownsMaximal,
        DrawdownsAbsolute,
        DrawdownsAverage,

        // The rows the performance panel shows with margin trading (the builder's back-test results).
        GrossPL,
        ProjectedBalance,
        OpenPLFor100
    }
}
