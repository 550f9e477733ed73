using System;
using System.Collections.Generic;

namespace StatementData
{
    /// <summary>
    /// An account statement row as the statement panel loads it. Stand-in for the load: the server's statement
    /// report request (006's StatementReportRequest) is joined to nothing the program can call, so a load
    /// gives no rows and the panel shows its no-data text.
    /// </summary>
    public class StatementReport : Statements.StatementRecord
    {
        /// <summary>The statement rows of the period (none: see the class note).</summary>
        public static List<StatementReport> LoadForPeriod(DateTime from, DateTime to)
        {
            return new List<StatementReport>();
        }

        /// <summary>Every statement row (none: see the class note).</summary>
        public static List<StatementReport> LoadAll()
        {
            return new List<StatementReport>();
        }
    }
}
