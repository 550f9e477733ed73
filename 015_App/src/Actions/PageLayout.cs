using System.Collections.Generic;

namespace Actions
{
    /// <summary>
    /// The measured layout of one exported table (PdfReportPrinter): its total width and the
    /// width of each of its columns, kept per table because printing reuses one column map.
    /// </summary>
    internal class PageLayout
    {
        public double Width;

        public Dictionary<int, ColumnInfo> Columns;

        public PageLayout(double width, Dictionary<int, ColumnInfo> columns)
        {
            Width = width;
            Columns = columns;
        }
    }
}
