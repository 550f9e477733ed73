using System.Runtime.CompilerServices;
using TradeHistory;

namespace Charting
{
    /// <summary>A data cache's history services (HistoryCollection) under the volume studies' names for them.</summary>
    public static class DataCache2HistoryNames
    {
        extension(DataCache2 d)
        {
            public HistoryCollection GetHistory() { return HistoryCollection.Of(d); }
        }
    }
}
