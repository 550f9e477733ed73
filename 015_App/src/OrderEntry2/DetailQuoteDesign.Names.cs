namespace OrderEntry2
{
	/// <summary>
	/// The detail-quote grid's width limit as its hosts set it.
	/// </summary>
	public partial class DetailQuoteDesign
	{
		// The widest the grid spreads its columns to (800 unless the host sets it).
		public int MaximumItemWidth
		{
			get => maxWidth;
			set => maxWidth = value;
		}
	}
}
