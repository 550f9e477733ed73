using System.Collections.Concurrent;
using Instruments2;

namespace Screens
{
    /// <summary>
    /// The terminal-wide account filter (Instruments2.ActionGate, the current one) as the session start sets it up:
    /// its mode, its search text, its groups (-1 standing for all of them) and working out its accounts anew.
    /// </summary>
    internal class FilterDataProvider
    {
        private readonly ActionGate gate;

        public FilterDataProvider(ActionGate gate)
        {
            this.gate = gate;
        }

        public void SetFilter(string text)
        {
            gate.SetSearchText(text);
        }

        public void SetAccountIds(ConcurrentBag<long> ids)
        {
            gate.SetGroupIds(ids);
        }

        public void Refresh()
        {
            gate.RefreshAsync().GetAwaiter().GetResult();
        }
    }
}
