using Charting4;

namespace TradeHistory
{
	/// <summary>
	/// The history capabilities of the connection (DataCache2.GetCapabilities): which chart periods
	/// the server serves, from the allowed periods it sent at login.
	/// </summary>
	public class DataCapabilities
	{
		private readonly ChartPeriods periods;

		public DataCapabilities(ChartPeriods periods)
		{
			this.periods = periods;
		}

		/// <summary>The server serves bars of that period (0: ticks); no period list, nothing.</summary>
		public bool Supports(int period)
		{
			return periods != null && periods.ContainsPeriod(period);
		}
	}
}
