using Charting3;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;

namespace Parties
{
	/// <summary>
	/// The time frame as the chart's time-frame editor reads and builds it: a period made of a time
	/// unit and a count, the chart mode's key, the study kind, the level 2 / volume dot flags and the
	/// mode as the editor's data kinds (ClusterData, RenkoData ...).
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
		/// The chart mode as the editor's data kind (a ClusterData for a cluster study, RenkoData for
		/// renko settings ...): a mode read back from a key is rebuilt from that key; any other mode as it is.
		/// </summary>
		public ChartMode ChartData
		{
			get
			{
				ChartMode mode = Mode;
				if (mode == null || mode is ClusterData || mode is MarketProfileData || mode is PriceRangeData || mode is RenkoData
					|| mode is KagiData || mode is LineBreakData || mode is PointAndFigureData || mode is VolumeRangeData)
				{
					return mode;
				}
				if (mode is ClusterAnalysis)
				{
					return new ClusterData(mode.AdditionalKey);
				}
				if (mode is ProfileAnalysis)
				{
					return new MarketProfileData(mode.AdditionalKey);
				}
				if (mode is RangeSettings)
				{
					return new PriceRangeData(mode.AdditionalKey);
				}
				if (mode is RenkoSettings)
				{
					return new RenkoData(mode.AdditionalKey);
				}
				if (mode is KagiSettings)
				{
					return new KagiData(mode.AdditionalKey);
				}
				if (mode is ThreeLineBreakSettings)
				{
					return new LineBreakData(mode.AdditionalKey);
				}
				if (mode is PointAndFigureSettings)
				{
					return new PointAndFigureData(mode.AdditionalKey);
				}
				if (mode is VolumeRangeSettings)
				{
					return new VolumeRangeData(mode.AdditionalKey);
				}
				return mode;
			}
		}
	}
}
