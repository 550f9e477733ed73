using System.Collections.Generic;
using Trading.Orders;

namespace AccountLookup
{
    /// <summary>
    /// The answer of a symbol search: the instruments found (null when the search could not tell, so the caller
    /// looks the name up another way), or a search that a newer one replaced (IsCancelled).
    /// </summary>
    public class LookupResult
    {
        public LookupResult(List<IInstrument> instruments, bool isCancelled = false)
        {
            Instruments = instruments;
            IsCancelled = isCancelled;
        }

        public List<IInstrument> Instruments { get; private set; }

        public bool IsCancelled { get; private set; }
    }
}
