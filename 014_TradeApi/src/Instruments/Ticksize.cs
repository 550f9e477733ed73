/*
 * Pairs a TickInterval with a tick size; both are set once in the constructor and read-only.
 */
namespace TradeApi.Instruments
{
	public class Ticksize
	{
		private TickInterval interval;
		private double tickSize;

		public TickInterval Interval => 
			interval;

		public double TickSize => 
			tickSize;

		internal Ticksize(TickInterval _interval, double _tickSize)
		{
			interval = _interval;
			tickSize = _tickSize;
		}
	}
}
