using System;
using Charting3;
using com.TalnoNor.Trading.cache;
using Trading.Orders;

namespace Charting
{
    /// <summary>
    /// The chart's files read a bar (Charting3.BaseInterval) under other names: its session, its
    /// length, and how many bars of a period fit in the time after it.
    /// </summary>
    public static class BaseIntervalNames
    {
        extension(BaseInterval b)
        {
            /// <summary>
            /// A price of the bar by its slot (open, close, high, low).
            /// </summary>
            public double GetData(int slot) { return b.Values[slot]; }
            public void SetData(int slot, double value) { b.Values[slot] = value; }

            /// <summary>
            /// A bar opens a session when it is the first bar the store holds for its session.
            /// Only a bar of the main session after a bar of another session (marked by the store
            /// through IsMarked) counts; the store marks none, so no bar does.
            /// </summary>
            public bool IsSessionStart => b.IsMarked && SessionPeriod.IsMainType(b.Session);

            /// <summary>
            /// The number of whole bars of periodMinutes that fit between this bar's close and
            /// time (0 for tick bars or when time is not later). Trading hours are not taken into
            /// account, so a gap over a night or a weekend counts its whole length.
            /// </summary>
            public int GetNumNeededBarsInBetween(DateTime time, int serverOffset, int periodMinutes, Account account, IInstrument instrument, bool isCfd)
            {
                if (periodMinutes <= 0 || time <= b.RightTime)
                    return 0;
                return (int)((time - b.RightTime).Ticks / (periodMinutes * TimeSpan.TicksPerMinute));
            }
        }

        extension(BaseInterval)
        {
            /// <summary>
            /// The length in ticks of a bar of periodMinutes (0 for tick bars).
            /// </summary>
            public static long GetIntervalInTicks(int periodMinutes) { return periodMinutes <= 0 ? 0L : BaseInterval.GetPeriodTicks(periodMinutes); }
        }
    }
}
