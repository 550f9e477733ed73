namespace Core2
{
	/// <summary>
	/// The horizontal alignment of a text drawn without a StringFormat (the values of StringAlignment).
	/// </summary>
	public enum TextAlignment
	{
		Near = 0,
		Center = 1,
		Far = 2
	}
}
