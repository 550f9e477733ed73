/*
 * Describes a time span whose default bounds are the extreme long values, meaning no range is set.
 * Start and End clamp the raw ticks into DateTime's valid range. HasRange is true only once both
 * bounds have been changed.
 */
using System;

namespace App.MarketHistory
{
    public class DeletedRange {
        public long StartTicks = long.MinValue;
        public long EndTicks = long.MaxValue;

        public DeletedRange() {
        }

        public DateTime Start {
            get {
                // Clamping keeps long.MinValue or any other out-of-range tick count from throwing
                // in the DateTime constructor.
                return new DateTime(Math.Min(Math.Max(StartTicks, DateTime.MinValue.Ticks), DateTime.MaxValue.Ticks));
            }
        }

        public DateTime End {
            get {
                return new DateTime(Math.Min(Math.Max(EndTicks, DateTime.MinValue.Ticks), DateTime.MaxValue.Ticks));
            }
        }

        public bool HasRange {
            get {
                return StartTicks != -9223372036854775808L && EndTicks != 9223372036854775807L;
            }
        }

        public override string ToString() {
            return string.Format("DeletedRange: {0}-{1}", Start.ToString("dd.MM.yyyy H:mm:ss.fffffff"), End.ToString("dd.MM.yyyy H:mm:ss.fffffff"));
        }
    }
}
