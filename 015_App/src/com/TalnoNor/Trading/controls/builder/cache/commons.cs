/*
 * Lists the measures a builder cache can rank or filter by, from profit and drawdown ratios to
 * trade counts, and the comparison modes used with them. Each enum ends with a Default member.
 */
using System.Windows.Forms.DataVisualization.Charting;
using com.TalnoNor.Trading.controls.element.AccountPerfomanceControl;
using com.TalnoNor.Trading.controls.element.PositionInfoControl;
using com.TalnoNor.Trading.gui.element;
using System.Reflection;
using System.Windows.Forms;

namespace com.TalnoNor.Trading.controls.builder.cache
{
	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	public enum Target
	{
		Profit,
		GrossProfit,
		ProfitFactor,
		PayoffRatio,
		AverageProfit,
		AnnualizedGain,        
		MaxDrawDown,
		RecoveryRatio,
		SharpeRatio,
		RelDrawDown,
		Trades,
		WinLossRatio,
		AvgTradePerDay,
		AvgWin,
		AvgLoss,
		ExpectedPayoff,
		/// <summary>
		/// Default is last, so it is 16, and default(Target) is Profit.
		/// </summary>
		Default
	}

	[Obfuscation(ApplyToMembers = true, Exclude = true)]
	enum CompareMode
	{
		/// <summary>
		/// Default is last here too, so it is 3, and default(CompareMode) is MoreOrEqual.
		/// </summary>
		MoreOrEqual, LessOrEqual, Equal, Default
	}
}
