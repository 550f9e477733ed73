using System.Collections.Generic;

namespace HistoryData
{
    /// <summary>
    /// The bid bars and the ask bars of one history request, before they are merged.
    /// </summary>
    internal class BidAskStructure
    {
        public List<HistoryBar> ListBar;

        public List<HistoryBar> ListAskBar;
    }
}
