namespace AccountSelection
{
    /// <summary>The file a report is exported to (the report selector's export menu): CSV, Excel or HTML.</summary>
    public enum ReportExportFormat
    {
        Csv,
        Excel,
        Html
    }
}
