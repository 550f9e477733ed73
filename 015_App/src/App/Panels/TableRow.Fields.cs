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
        private int nextId;
        private string id;
        private object[] values;
        private string[] labels;
    }
}
