using com.TalnoNor.Trading.cache;

namespace TradeHistory
{
	public partial class DataCache2
	{
		/// <summary>
		/// What the connection's history serves: the chart periods the server allows (AllowedPeriods);
		/// the time-frame editor offers tick and range bars only when ticks (period 0) are among them.
		/// </summary>
		public DataCapabilities GetCapabilities()
		{
			return new DataCapabilities(AllowedPeriods);
		}

		/// <summary>The history types served for a period (GetHistoryPeriods: for ticks the quote type and trades, 4).</summary>
		public int[] GetDataKinds(int period)
		{
			return GetHistoryPeriods(period);
		}

		/// <summary>The instrument route's broker list (GetSeriesEntry), whose brokers the cluster filter offers as groups.</summary>
		public SeriesCacheEntry GetSeriesCache(global::Trading.Orders.IInstrument instrument)
		{
			return GetSeriesEntry(instrument);
		}
	}
}
