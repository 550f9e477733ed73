namespace App.Messages
{
    /// <summary>
    /// The report panel's names for a request: its param xml (Filter, which AddParam extends with one more
    /// param element), the wait for the answer (Timeout, in milliseconds, kept where the selector keeps it) and
    /// the texts its exported header prints (ClientParams, read from the request's options).
    /// </summary>
    public partial class ReportDefinition
    {
        private ReportHeaderParams clientParams;

        public void AddParam(string paramXml) { Filter = (Filter ?? string.Empty) + paramXml; }


        public ReportHeaderParams ClientParams
        {
            get
            {
                if (clientParams == null)
                    clientParams = new ReportHeaderParams(this);
                return clientParams;
            }
        }
    }
}
