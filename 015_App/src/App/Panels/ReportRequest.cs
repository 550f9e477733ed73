using System.Collections.Generic;
using QuickTableControls;

namespace App.Panels
{
    /// <summary>
    /// A printed report of panels' tables (the panel menu's Print): the account it is for, its
    /// properties ("report": the panel's name) and the tables.
    /// </summary>
    public class ReportRequest
    {
        public ReportRequest(string accountKey)
        {
            AccountKey = accountKey;
            TableProperties = new Dictionary<string, string>();
            Tables = new List<DataTableResult>();
        }

        public string AccountKey { get; private set; }

        public Dictionary<string, string> TableProperties { get; private set; }

        public List<DataTableResult> Tables { get; private set; }
    }
}
