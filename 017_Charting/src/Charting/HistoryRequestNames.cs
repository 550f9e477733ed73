using Charting3;
using com.TalnoNor.Trading.cash;

namespace Charting
{
    /// <summary>
    /// The chart reads its history requests (Charting3.HistoryRequest) under other names: the
    /// most bars a request asks for (its Limit, else no limit).
    /// </summary>
    public static class HistoryRequestNames
    {
        extension(HistoryRequest r)
        {
            public int MaxCount => r.Limit ?? int.MaxValue;
        }

        extension(LoadProgress p)
        {
        }
    }
}
