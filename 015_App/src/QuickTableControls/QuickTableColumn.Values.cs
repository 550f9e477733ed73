using System.Drawing;
using AccountSelection;

namespace QuickTableControls
{
    /// <summary>
    /// What a formula column computes its cells with, the column handlers that take clicks, and
    /// the rest of a column's settings that the table and the column manager copy.
    /// </summary>
    public partial class QuickTableColumn
    {
        /// <summary>Computes the cells of a formula column (null for the columns of the rows).</summary>
        public IColumnValueAccessor ValueAccessor { get; set; }

        /// <summary>Set when the formula column's values must be computed anew.</summary>
        public bool CustomColumnReset { get; set; }

        /// <summary>The action a button column runs on a row.</summary>
        public IColumnAction CompiledScript { get; set; }

        /// <summary>Takes the mouse over a column's cells before the table (check boxes, links ...).</summary>
        public ColumnHandler Handler { get; set; }

        public string DataField { get; set; }

        /// <summary>The column's name (its key in the saved layout).</summary>
        public string ColumnName
        {
            get { return name; }
        }

        public string Description { get; set; }

        public bool HeaderChanged { get; set; }

        public int SortOrder { get; set; }

        /// <summary>The table is sorted by this column.</summary>
        public bool Sorted
        {
            get
            {
                QuickTable table = parentTable as QuickTable;
                return table != null && table.SortColumnIndex == Index;
            }
        }

        /// <summary>ASC or DESC: the table's sort direction on this column.</summary>
        public string SortDirectionStr
        {
            get
            {
                QuickTable table = parentTable as QuickTable;
                return table != null && !table.SortAscending ? "DESC" : "ASC";
            }
        }

        public int SortIndex { get; set; } = -1;

        /// <summary>Some alert of the table tests this column.</summary>
        public bool HasAlert { get; set; }

        public bool IsEditable { get; set; }

        public bool ShowFooter { get; set; }

        public bool HasFooter
        {
            get { return !string.IsNullOrEmpty(FooterText); }
        }

        public string FooterText { get; set; }

        /// <summary>The column's total row keeps being highlighted while its totals change.</summary>
        public bool HighlightOnTotalKeys { get; set; }

        /// <summary>Widens the column to its widest cell text.</summary>
        public void AutoResize()
        {
            if (parentTable is QuickTable table)
            {
                int widest = 0;
                using (Graphics graphics = table.CreateGraphics())
                {
                    widest = (int)graphics.MeasureString(HeaderText ?? "", table.Font).Width;
                    foreach (TableRow row in table.Rows)
                    {
                        QuickTableCell cell = row.Cells == null ? null : row.Cells[Index, false];
                        if (cell != null && cell.Text != null)
                            widest = System.Math.Max(widest, (int)graphics.MeasureString(cell.Text, table.Font).Width);
                    }
                }
                Width = System.Math.Max(MinWidth, System.Math.Min(MaxWidth, widest + 8));
            }
        }
    }
}
