using System;
using AccountSelection;
using Accounts;
using Instruments2;
using ITableItem2;
using com.TalnoNor.Trading.util;

namespace App.Panels
{
    partial class ReportTableRow
    {
        // The id counter and the settings are shared by every row (set in the static constructor).
        private static int nextId;
        private static new SessionSettings sessionSettings;
        private object tag;
        private string id;
        private object[] values;
        private string[] labels;
    }
}
