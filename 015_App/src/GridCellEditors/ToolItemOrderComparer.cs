/*
 * Orders tool strip items by the DisplayIndex of the QuickTableColumn held in each item's Tag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace GridCellEditors
{
	public class ToolItemOrderComparer : IComparer<ToolStripItem>
	{
		public int Compare(ToolStripItem x, ToolStripItem y)
		{
			if (x != null && y != null && x.Tag is QuickTableControls.QuickTableColumn && y.Tag is QuickTableControls.QuickTableColumn)
			{
				return ((QuickTableControls.QuickTableColumn)x.Tag).DisplayIndex.CompareTo(((QuickTableControls.QuickTableColumn)y.Tag).DisplayIndex);
			}
			// Null items, or items whose Tag is not a column, compare equal to any item.
			return 0;
		}
	}
}
