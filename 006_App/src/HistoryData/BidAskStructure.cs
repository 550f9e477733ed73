using System.Collections.Generic;

namespace HistoryData
{
    /// <summary>
    /// The bid bars and the ask bars of one history request, before they are merged.
    /// </summary>
    internal class BidAskStructure
    {
        public List<Charting3.BaseInterval> ListBar;

        public List<Charting3.BaseInterval> ListAskBar;
    }
}
