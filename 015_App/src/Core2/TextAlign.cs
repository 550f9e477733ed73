namespace Core2
{
	/// <summary>
	/// The horizontal placement of a text drawn in a rectangle (AppContext2.DrawText): the connection status box
	/// draws its texts from the left.
	/// </summary>
	public enum TextAlign
	{
		Left = 0
	}
}
