/*
 * Extends Ticksize with a tick cost for the same interval, also fixed at construction.
 */
namespace TradeApi.Instruments
{
	public sealed class TicksizeTickcost : Ticksize
	{
		private double tickCost;

		public double TickCost =>
			tickCost;

		internal TicksizeTickcost(TickInterval _interval, double _tickSize, double _tickCost) :
			base(_interval, _tickSize)
		{
			tickCost = _tickCost;
		}
	}
}
