using System.Collections.Generic;

namespace QuickTableControls
{
    public partial class QuickTableColumn
    {
        /// <summary>
        /// The column's own row order (null: the column's data type orders the rows). When the table sorts by this
        /// column the rows are compared with it, ascending; descending order inverts it as for the other columns.
        /// </summary>
        public IComparer<TableRow> SortCustom { get; set; }
    }
}
