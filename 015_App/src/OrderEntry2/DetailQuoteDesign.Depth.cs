namespace OrderEntry2
{
	/// <summary>
	/// The detail-quote grid under the market depth panel's names: a cell by its quote key, the
	/// cells' set replaced (loaded or edited), and a repaint after a cell's text changed (from any
	/// thread).
	/// </summary>
	public partial class DetailQuoteDesign
	{
		public DetailQuoteCell FindCell(string name) => FindItem(name);

		public event System.Action SettingsChanged
		{
			add { ItemsChanged += value; }
			remove { ItemsChanged -= value; }
		}

		public void Redraw() => RedrawThreadSafe();
	}
}
