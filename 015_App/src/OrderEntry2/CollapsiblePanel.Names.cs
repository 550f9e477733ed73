namespace OrderEntry2
{
	/// <summary>
	/// The header text, settable from outside under the name the aggressor-balance panel calls it by.
	/// </summary>
	public partial class CollapsiblePanel
	{
		public string ahnt
		{
			get { return Title; }
			set
			{
				Title = value;
				Invalidate();
			}
		}

		/// <summary>
		/// ResizeContentToHeight under its hashed name: the aggressor-balance panel refits its three blocks'
		/// content to their height on resize, splitter moves and toolbar changes.
		/// </summary>
		public void ahnv()
		{
			ResizeContentToHeight();
		}
	}
}
