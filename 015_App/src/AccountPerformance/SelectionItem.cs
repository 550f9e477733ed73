/*
 * Mutable entry pairing a value with display text plus checked, hidden and grouped flags; every
 * constructor chains to the value-and-text one, so unset flags default to false.
 */
namespace AccountPerformance
{
	public class SelectionItem
	{
		public bool IsGrouped;
		public bool IsChecked;
		public bool IsHidden;
		public object Value;
		public string Text;
		public object Tag;
		public string Category;
		public string Description;
		public SelectionItem(object value, string text)
		{
			this.Value = value;
			this.Text = text;
		}

		public SelectionItem(bool grouped) : this(null, null)
		{
			this.IsGrouped = grouped;
		}

		public SelectionItem(object value, bool grouped, string text) : this(value, text)
		{
			this.IsGrouped = grouped;
		}
	}
}
