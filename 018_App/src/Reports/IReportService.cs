/*
 * Contract of a report service. It offers two time-range requests that take a WaitCallback and
 * return a bool, and lookups of allowed reports by string or int type or all at once as a
 * Hashtable. It also exposes the rows as an ArrayList and, for a list of omnibus accounts,
 * per-account statistics and values keyed by string.
 */
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading;
using OrderTypes;
using System;

namespace Reports
{
    public interface IReportService
    {
        bool RequestReportUpdate(DateTime startTime, DateTime newTime, System.Threading.WaitCallback callback);
        bool RequestReports(DateTime startTime, DateTime endTime, System.Threading.WaitCallback callback);
        AllowedReport GetAllowedReport(string reportType);
        Hashtable GetAllowedReports();
        ArrayList ReportRows { get; }
        AllowedReport GetAllowedReport(int reportType);
        Dictionary<string, AccountStatistics> GetAccountStatistics(List<string> omnibusAccounts);
        Dictionary<string, AccountValues> GetAccountValues(List<string> omnibusAccounts);
    }
}
