namespace App.Messaging
{
    using System.Collections.Generic;

    internal partial class ResultCollector
    {
        /// <summary>The report answer's parts gathered so far.</summary>
        private List<App.Alerts.ReportGroupResponseMessage> results;
    }
}
