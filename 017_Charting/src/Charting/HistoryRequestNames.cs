using Charting3;
using com.TalnoNor.Trading.cash;

namespace Charting
{
    /// <summary>
    /// The chart builds its history requests (Charting3.HistoryRequest) under other names: the
    /// time frame it asks for (Options), the account whose instruments are asked for
    /// (InstrumentsAccount) and the progress the loading reports (Progress).
    /// </summary>
    public static class HistoryRequestNames
    {
        extension(HistoryRequest r)
        {
            public void SetSelection(TimeFrameInfo timeFrame) { r.Options = timeFrame; }

            public string AccountId
            {
                get { return r.InstrumentsAccount; }
                set { r.InstrumentsAccount = value; }
            }

            public int MaxCount => r.Limit ?? int.MaxValue;

            /// <summary>The range's bounds (ticks) under the seasonality's names (StartTicks / EndTicks).</summary>
            public long DateFrom { get { return r.StartTicks; } set { r.StartTicks = value; } }
            public long DateTo { get { return r.EndTicks; } set { r.EndTicks = value; } }

            /// <summary>The progress the loading of this request reports to the chart's history label.</summary>
            public void SetCallback(LoadProgress progress) { r.Progress = progress; }
        }

        extension(LoadProgress p)
        {
        }
    }
}
