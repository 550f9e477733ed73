using System;
using Charting3;

namespace Models
{
    /// <summary>One stored bar of the local history, as the history viewers show it.</summary>
    public class BarData
    {
        public BarData(BaseInterval bar)
        {
            Time = bar.LeftTime;
            Open = Value(bar, BaseInterval.IndexOpen);
            High = Value(bar, BaseInterval.IndexHigh);
            Low = Value(bar, BaseInterval.IndexLow);
            Close = Value(bar, BaseInterval.IndexClose);
            Volume = bar.Volume;
            TickCount = bar.TickCount;
            SessionType = (int)bar.Session;
            LastQuoteId = bar.LastQuoteId ?? -1;
            LastQuoteIdTicks = bar.LastQuoteIdDate;
        }

        private static double Value(BaseInterval bar, int index)
        {
            return index < bar.Values.Length ? bar.Values[index] : double.NaN;
        }

        public DateTime Time { get; private set; }

        public double Open { get; private set; }

        public double High { get; private set; }

        public double Low { get; private set; }

        public double Close { get; private set; }

        public double Volume { get; private set; }

        public long TickCount { get; private set; }

        /// <summary>The session of the bar (a MainTypes value).</summary>
        public int SessionType { get; private set; }

        /// <summary>The id of the bar's last quote (-1: none).</summary>
        public int LastQuoteId { get; private set; }

        /// <summary>The date of the bar's last quote, in ticks (0: none).</summary>
        public long LastQuoteIdTicks { get; private set; }
    }
}
