namespace OrderEntry
{
	/// <summary>The icon of an input's error tip.</summary>
	public enum ErrorTipIcon
	{
		None,
		Info,
		Warning,
		Error
	}
}
