using System;

namespace Charting
{
    /// <summary>
    /// The text of the chart's history loading (the stage of the running load): the loading
    /// hands its text source over when it starts, and the source is dropped when it has finished.
    /// </summary>
    public class HistoryInfoProvider
    {
        private Func<string> provider;

        public void SetProvider(Func<string> getHistoryInfo)
        {
            this.provider = getHistoryInfo;
        }

        public void Clear()
        {
            this.provider = null;
        }

        /// <summary>The stage of the running load; empty when no load runs.</summary>
        public string GetText()
        {
            Func<string> p = this.provider;
            return p == null ? string.Empty : p() ?? string.Empty;
        }
    }
}
