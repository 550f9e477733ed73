namespace Core2
{
	/// <summary>
	/// How AppContext2.DrawString draws a text; None: as the StringFormat says.
	/// </summary>
	public enum TextDrawOptions
	{
		None = 0
	}
}
