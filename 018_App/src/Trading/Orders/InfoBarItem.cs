/*
 * Base for a single info bar entry: a display text that starts empty and a sort index, with
 * subclasses computing the text in Update and copying themselves in GetCopy.
 */
using bq;

namespace Trading.Orders
{
	public abstract class InfoBarItem : ISortable
	{
		private string displayText;
		private int sortIndex;

		public string DisplayText
		{
			get { return displayText; }
			set { displayText = value; }
		}
		
		public int SortIndex
		{
			get { return sortIndex; }
			set { sortIndex = value; }
		}
		
		protected InfoBarItem(int sortIndex)
		{
			SortIndex = sortIndex;
			DisplayText = string.Empty;
		}
		
		public abstract InfoBarItem GetCopy();
		public abstract void Update();
	}
}
