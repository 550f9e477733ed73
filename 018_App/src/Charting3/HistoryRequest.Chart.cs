using com.TalnoNor.Trading.cache;

namespace Charting3
{
    /// <summary>
    /// What the chart puts on its history request besides the range and the time frame: the chart's
    /// account and the user's pin, whether the trades history (not the quotes) is asked, whether the
    /// request only adds to what is loaded, and the reload flag the chart got with the load (the
    /// series was already subscribed), which it passes on as "force reload" when it applies the data.
    /// </summary>
    public partial class HistoryRequest
    {
        public Account Account;

        public string Pin;

        private bool tradesHistory;

        private bool incremental;

        private bool forceReload;

        public void SetTradesHistory(bool value) { tradesHistory = value; }

        public void SetIncremental(bool value) { incremental = value; }

        public void SetAlreadySubscribed(bool value) { forceReload = value; }

        public bool GetForceReload() { return forceReload; }
    }
}
