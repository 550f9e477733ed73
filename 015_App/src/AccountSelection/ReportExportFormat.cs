namespace AccountSelection
{
    /// <summary>The file a report is exported to (the report selector's export menu): CSV, Excel or HTML;
    /// None (the report panel's status-only case) writes no file.</summary>
    public enum ReportExportFormat
    {
        Csv,
        Excel,
        Html,
        None
    }
}
