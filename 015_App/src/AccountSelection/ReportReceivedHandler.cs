namespace AccountSelection
{
    /// <summary>
    /// Raised by the report selector when a requested report has come back (or was cancelled: both
    /// null): the server's tables of the report and the request they answer.
    /// </summary>
    public delegate void ReportReceivedHandler(Trading.Orders.QuickTableSet response, App.Messages.ReportDefinition request);
}
