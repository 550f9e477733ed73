namespace Scalper
{
	/// <summary>
	/// The order builder of the ladder: the constructor piece creates it with the session's account data
	/// and sets its source, opened-order callback and allocation checks; the order pieces fill and send it
	/// (the single-click piece names it lastOrderInstrument).
	/// </summary>
	partial class ScalperControl
	{
		private Trading.Orders.OrderBuilder orderBuilder;
	}
}
