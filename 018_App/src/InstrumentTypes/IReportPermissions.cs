/*
 * Report access and account figures. It covers lookup of allowed reports by numeric id or by
 * string, and a report table and list. Report time changes and runs take a WaitCallback and return
 * a bool. Limits and balances come back keyed by omnibus account name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using com.TalnoNor.Trading;
using Trading.Orders;

namespace InstrumentTypes
{
    public interface IReportPermissions
    {
        ArrayList ReportList { get; }

        Hashtable GetReportTable();

        AllowedReport FindAllowedReportById(int reportType);

        AllowedReport FindAllowedReport(string reportType);

        bool TryChangeReportTime(DateTime startTime, DateTime newTime, WaitCallback callback);

        bool TryRunReportAsync(DateTime startTime, DateTime endTime, WaitCallback callback);

        Dictionary<string, AccountSummary2> GetOmnibusLimits(List<string> omnibusAccounts);

        Dictionary<string, AccountFigures> GetOmnibusBalances(List<string> omnibusAccounts);
    }
}
