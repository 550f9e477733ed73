namespace OrderEntry
{
	/// <summary>A panel the user can customise (the order entry: its view settings).</summary>
	public interface ICustomizable
	{
	}
}
