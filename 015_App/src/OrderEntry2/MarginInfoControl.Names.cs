namespace OrderEntry2
{
	/// <summary>
	/// Whether the margin info is shown (IsShown), as the order entry reads it.
	/// </summary>
	public partial class MarginInfoControl
	{
		public bool IsVisible => IsShown;
	}
}
