namespace AccountSelection
{
    /// <summary>
    /// Raised by the report selector when a report was requested; preview is true when it is shown
    /// in the panel rather than exported.
    /// </summary>
    public delegate void ReportStartedHandler(bool preview);
}
