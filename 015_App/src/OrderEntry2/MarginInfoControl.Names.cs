namespace OrderEntry2
{
	/// <summary>
	/// Whether the margin info is shown (IsShown), as the order entry reads it.
	/// </summary>
	public partial class MarginInfoControl
	{

		/// <summary>The info block is expanded (shown): the entry starts it collapsed.</summary>
		public bool IsExpanded
		{
			get { return IsShown; }
			set { IsShown = value; }
		}
	}
}
