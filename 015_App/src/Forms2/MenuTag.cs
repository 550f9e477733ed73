namespace Forms2
{
	/// <summary>
	/// What a menu item of a MenuControl carries in its Tag: the control it belongs to and the value the item
	/// stands for (for the settings form's closing-type numerics, the closing type).
	/// </summary>
	public class MenuTag
	{
		private readonly object value;

		public MenuTag(MenuControl owner, object value)
		{
			Owner = owner;
			this.value = value;
		}

		/// <summary>The control whose menu holds the item.</summary>
		public MenuControl Owner { get; private set; }

		public object GetValue()
		{
			return value;
		}
	}
}
