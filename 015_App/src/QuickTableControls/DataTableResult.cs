using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace QuickTableControls
{
    /// <summary>A table as text for an export: the rows, the headers and alignments, the shown columns and the sort.</summary>
    public class DataTableResult
    {
        public DataTableResult(List<List<string>> rows, List<DataGridViewContentAlignment> alignments, List<string> headers,
            List<int> visibleColumns, Color selectionBackColor, List<string> sortList)
        {
            Rows = rows;
            Alignments = alignments;
            Headers = headers;
            VisibleColumns = visibleColumns;
            SelectionBackColor = selectionBackColor;
            SortList = sortList;
        }

        public List<List<string>> Rows { get; private set; }

        public List<DataGridViewContentAlignment> Alignments { get; private set; }

        public List<string> Headers { get; private set; }

        public List<int> VisibleColumns { get; private set; }

        public Color SelectionBackColor { get; private set; }

        public List<string> SortList { get; private set; }

        /// <summary>The table's title in a multi-table export (the report panel names each report table).</summary>
        public string TableName { get; set; }
    }
}
