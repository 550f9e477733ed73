namespace App.Panels
{
    partial class ReportTableRow
    {
        /// <summary>The report table the row belongs to: its column names, types and formats.</summary>
        private TableDescription description;
    }
}
