namespace Charting
{
	/// <summary>
	/// Single = 0 is the default; Multiple is 1.
	/// </summary>
	public enum InstrumentMode
	{
		Single,
		Multiple
	}
}
