using Charting3;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.cash;

namespace Parties
{
	/// <summary>
	/// The chart's time frame (Charting3.TimeFrameInfo: period in minutes, history type, chart mode)
	/// under the name the time-frame selectors, the chart panel's interval menu and the trading
	/// idea chart use.
	/// </summary>
	[System.Serializable]
	public partial class TimeFrame : TimeFrameInfo
	{
		public TimeFrame()
		{
		}

		public TimeFrame(int period, int historyType) : base(period, historyType)
		{
		}

		/// <summary>A history type with the account's spread plan (TimeFrameInfo's (historyType, plan) form: the time and
		/// sales panel passes 4 or 1, history types).</summary>
		public TimeFrame(int historyType, SpreadPlan plan) : base(historyType, plan)
		{
		}

		public TimeFrame(int period, int historyType, ChartDataType chartDataType, string additionalKey) : base(period, historyType, chartDataType, additionalKey)
		{
		}

		public TimeFrame(int period, int historyType, ChartMode mode) : base(period, historyType, mode, null, false)
		{
		}

		public TimeFrame(int period, int historyType, ChartMode mode, SpreadPlan plan, bool onlyMainSession) : base(period, historyType, mode, plan, onlyMainSession)
		{
		}

		/// <summary>
		/// The two option flags of the user's own time frame (the Default entry with period 0), which the
		/// time-frame menu saves and restores with it.
		/// </summary>
		public bool FirstUserOption { get; set; }

		public bool SecondUserOption { get; set; }

	}
}
