using com.TalnoNor.Trading.cache;

namespace TradeHistory
{
	public partial class DataCache2
	{
		/// <summary>
		/// The instrument route's broker list as a lookup by broker id (the list GetBrokers gives),
		/// or null when the route has none.
		/// </summary>
		public SeriesCacheEntry GetSeriesEntry(global::Trading.Orders.IInstrument instrument)
		{
			if (instrument == null || instrument.InstrumentDescription == null)
			{
				return null;
			}

			return brokersByRoute.TryGetValue(instrument.InstrumentDescription.RouteId, out var brokers) && brokers != null
				? new SeriesCacheEntry(brokers)
				: null;
		}
	}
}
