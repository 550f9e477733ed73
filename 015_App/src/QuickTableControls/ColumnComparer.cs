/*
 * Orders column definitions by display index and breaks ties with a culture-sensitive comparison
 * of header text, so columns with equal indices still sort consistently.
 */
using ColumnDefinition = QuickTableControls.QuickTableColumn;

namespace QuickTableControls
{
    public class ColumnComparer : System.Collections.Generic.IComparer<ColumnDefinition>
    {
        public int Compare(ColumnDefinition x, ColumnDefinition y)
        {
            int result = x.DisplayIndex - y.DisplayIndex;
            if (result == 0)
                result = string.Compare(x.HeaderText, y.HeaderText);
            return result;
        }
    }
}
