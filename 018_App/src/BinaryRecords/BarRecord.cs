/*
 * Fixes the byte layout of one stored bar, which BarSerializer copies straight into and out of
 * files. Explicit offsets pack the fields with no padding, so the size of 69 is the last field's
 * offset of 61 plus its 8 bytes. Moving any offset or changing the size changes the file format,
 * and older files would then read wrongly or fail the length check.
 */
using System;
using System.Runtime.InteropServices;

namespace BinaryRecords
{
    [StructLayout(LayoutKind.Explicit, Size = 69)]
    [cb.Preserve]
    internal struct BarRecord
    {
        [FieldOffset(0)]
        public readonly DateTime Time;

        [FieldOffset(8)]
        public readonly double Open;

        [FieldOffset(16)]
        public readonly double High;

        [FieldOffset(24)]
        public readonly double Low;

        [FieldOffset(32)]
        public readonly double Close;

        [FieldOffset(40)]
        public readonly double Volume;

        [FieldOffset(48)]
        public readonly long Ticks;

        [FieldOffset(56)]
        public readonly byte Session;

        /// <summary>
        /// This int starts at byte 57, right after the one-byte Session, so it sits unaligned.
        /// </summary>
        [FieldOffset(57)]
        public readonly int LastQuoteId;

        [FieldOffset(61)]
        public readonly long LastQuoteIdDate;

        public BarRecord(
            DateTime dateTime,
            double open,
            double high,
            double low,
            double close,
            double volume,
            long ticks,
            byte session,
            int lastQuoteId,
            long lastQuoteIdDate
        )
        {
            Time = dateTime;
            Open = open;
            High = high;
            Low = low;
            Close = close;
            Volume = volume;
            Ticks = ticks;
            Session = session;
            LastQuoteId = lastQuoteId;
            LastQuoteIdDate = lastQuoteIdDate;
        }

        /// <summary>
        /// Numbers are formatted with the current culture. LastQuoteIdDate is read as DateTime
        /// ticks and shown only as a short date.
        /// </summary>
        public override string ToString()
        {
            return "HistoryBarDateTime=" + Time.ToString("dd.MM.yyyy H:mm:ss.fffffff") + " " +
                string.Format("Open={0} ", Open) +
                string.Format("High={0} ", High) +
                string.Format("Low={0} ", Low) +
                string.Format("Close={0} ", Close) +
                string.Format("Volume={0} ", Volume) +
                string.Format("Ticks={0} ", Ticks) +
                string.Format("SessionType={0} ", Session) +
                string.Format("LastQuoteId={0} ", LastQuoteId) +
                "LastQuoteIdDate=" + new DateTime(LastQuoteIdDate).ToShortDateString() + " ";
        }
    }
}
