/*
 * Fixed pair of left and right borders; OptionsInstrument uses one to bound each tick size entry.
 */
namespace TradeApi.Instruments
{
	public sealed class TickInterval
	{
		private double leftBorder;
		private double rightBorder;

		public double LeftBorder =>
			leftBorder;

		public double RightBorder =>
			rightBorder;

		internal TickInterval(double _leftBorder, double _rightBorder)
		{
			leftBorder = _leftBorder;
			rightBorder = _rightBorder;
		}
	}
}
