using System.Collections;
using com.TalnoNor.Trading;

namespace Reports
{
    /// <summary>
    /// Orders the report list for display: the reports by id, as AllowedReport compares itself.
    /// </summary>
    public class ReportComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return ((AllowedReport)x).CompareTo(y);
        }
    }
}
