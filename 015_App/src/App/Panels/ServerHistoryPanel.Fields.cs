using System.Collections.Generic;
using Parties;

namespace App.Panels
{
    partial class ServerHistoryPanel
    {
        /// <summary>The history records the panel lists.</summary>
        private List<HistoryEntry> wvo;

        /// <summary>The records' period: 0 for ticks, else bars.</summary>
        private int wvp;

        /// <summary>The tick records' history type: 1 bid/ask quotes, 4 trades.</summary>
        private int wvq;
    }

    /// <summary>The history viewer's name for a record that carries a value (its first price is set).</summary>
    public static class HistoryRecordNames
    {
        extension(HistoryEntry record)
        {
            public bool IsValid => record.Values != null && record.Values.Length > 0 && !double.IsNaN(record.Values[0]);
        }
    }
}
