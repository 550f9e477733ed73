using System.Collections.Generic;
using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>Orders the column items of a table's column menu by their text.</summary>
    public class ColumnMenuComparer : IComparer<ToolStripItem>
    {
        public int Compare(ToolStripItem x, ToolStripItem y)
        {
            return string.Compare(x.Text, y.Text, System.StringComparison.CurrentCulture);
        }
    }
}
