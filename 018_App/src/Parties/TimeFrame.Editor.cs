using Charting3;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;

namespace Parties
{
	/// <summary>
	/// The time frame as the chart's time-frame editor reads and builds it: a period made of a time
	/// unit and a count, the chart mode's key, the study kind, the level 2 / volume dot flags and the
	/// mode as the editor reads it.
	/// </summary>
	public partial class TimeFrame
	{
		/// <summary>A chart data type with its key and the account's spread plan (TimeFrameInfo's form).</summary>
		public TimeFrame(int period, int historyType, ChartDataType chartDataType, string additionalKey, SpreadPlan plan) : base(period, historyType, chartDataType, additionalKey, plan)
		{
		}

		/// <summary>The study the mode carries: clusters, a market profile, or none.</summary>
		public SeriesKind GetCompareType()
		{
			if (Mode != null && Mode.TradeAnalysisType == SeriesType.Cluster)
			{
				return SeriesKind.Cluster;
			}
			if (Mode != null && Mode.TradeAnalysisType == SeriesType.MarketProfile)
			{
				return SeriesKind.MarketProfile;
			}
			return SeriesKind.Default;
		}

		/// <summary>
		/// The chart mode as the editor reads it: a cluster study read back from a key is rebuilt from
		/// that key as a ClusterData; any other mode as it is.
		/// </summary>
		public ChartMode ChartData
		{
			get
			{
				ChartMode mode = Mode;
				if (mode is ClusterAnalysis && !(mode is ClusterData))
				{
					return new ClusterData(mode.AdditionalKey);
				}
				return mode;
			}
		}
	}
}
