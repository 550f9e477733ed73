namespace AccountSelection
{
    /// <summary>
    /// The report selector's worker hands each request and the connection's answer to it (null when
    /// the connection could not be asked) to the panel's thread through this.
    /// </summary>
    public delegate void ReportResponseHandler(App.Messages.ReportDefinition request, Trading.Orders.QuickTableSet response);
}
