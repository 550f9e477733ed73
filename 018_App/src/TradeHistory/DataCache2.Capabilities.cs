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
	}
}
