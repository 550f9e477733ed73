namespace App.Messages
{
    /// <summary>
    /// The report selector's names for a report request: the report's id, the key the server knows it by
    /// (ReportName), the wait for the answer (PageSize: the selector and the report cache put the timeout
    /// there), the report's own parameters as the selector writes them (Filter: the param xml) and the
    /// options (Parameters). The options set the period of the request through SetRange.
    /// </summary>
    public partial class ReportDefinition
    {

        public ReportOptions Parameters
        {
            get
            {
                Options.Request = this;
                return Options;
            }
        }
    }
}
