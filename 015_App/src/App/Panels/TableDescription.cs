using System.Collections.Generic;
using System.Linq;
using AccountSelection;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
    /// <summary>
    /// The column layout of one table of a received report, as the export rows (ReportTableRow) read
    /// it: each column's name, the type its values compare as, and its alignment (text to the left,
    /// numbers and dates to the right). ReportPanel builds one per report table (its ExportInfo) and
    /// binds a hidden table to rows made with it, to export the report's data.
    /// </summary>
    public class TableDescription
    {
        public TableDescription(global::Trading.Orders.QuickTable table)
        {
            List<global::Trading.Orders.QuickTableColumn> columns = table?.Columns ?? new List<global::Trading.Orders.QuickTableColumn>();
            ColumnNames = columns.Select(c => c.ColumnName).ToArray();
            ColumnTypes = columns.Select(c => c.ComparingType).ToArray();
            ColumnFormats = ColumnTypes.Select(t => t == QuickTableComparingType.String ? ColumnAlignment.Left : ColumnAlignment.Right).ToArray();
        }

        public string[] ColumnNames { get; private set; }

        public QuickTableComparingType[] ColumnTypes { get; private set; }

        public ColumnAlignment[] ColumnFormats { get; private set; }
    }
}
