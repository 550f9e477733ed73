namespace Instruments2
{
	/// <summary>
	/// Which way a price moved or is stepped: the time-and-sales rows mark the bid/ask tick with it, and the
	/// ladder asks for the tick size above (Up) or below (Down) a price; None when there is no move.
	/// </summary>
	public enum PriceDirection
	{
		None,
		Up,
		Down,
	}
}
