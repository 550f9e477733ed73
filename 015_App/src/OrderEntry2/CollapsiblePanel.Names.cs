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
	}
}
