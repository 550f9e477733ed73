/*
 * Orders grid columns by display position, lowest index first.
 */
namespace App.Grids.Sorting
{
	public class ColumnDisplayComparer
	{
		public int Compare(QuickTableControls.QuickTableColumn x, QuickTableControls.QuickTableColumn y)
		{
			int r = x.DisplayIndex-y.DisplayIndex;
			// Columns at the same position are ordered by culture-sensitive comparison of their
			// header text.
			if (r==0) r = string.Compare(x.HeaderText, y.HeaderText);
			return r;
		}
	}
}
