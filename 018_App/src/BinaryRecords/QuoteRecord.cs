/*
 * Fixes the byte layout of one stored quote, which QuoteSerializer copies straight to and from
 * files. The fields are packed with explicit offsets and no padding, so the size of 37 is
 * LastQuoteId's offset of 33 plus its 4 bytes. Changing any offset or the size changes the file
 * format.
 */
using System;
using System.Runtime.InteropServices;

namespace BinaryRecords
{
    [StructLayout(LayoutKind.Explicit, Size = 37)]
    [cb.Preserve]
    internal struct QuoteRecord
    {
        [FieldOffset(0)]
        public readonly DateTime Time;

        [FieldOffset(8)]
        public readonly double BidPrice;

        [FieldOffset(16)]
        public readonly double AskPrice;

        [FieldOffset(24)]
        public readonly double Volume;

        [FieldOffset(32)]
        public readonly byte Session;
        
        /// <summary>
        /// This int follows the one-byte Session at offset 32, so it is unaligned.
        /// </summary>
        [FieldOffset(33)]
        public readonly int LastQuoteId;

        public QuoteRecord(
            DateTime dateTime,
            double bidPrice,
            double askPrice,
            double volume,
            byte session,
            int lastQuoteId
        )
        {
            Time = dateTime;
            BidPrice = bidPrice;
            AskPrice = askPrice;
            Volume = volume;
            Session = session;
            LastQuoteId = lastQuoteId;
        }

        /// <summary>
        /// Numbers are formatted with the current culture, and the time uses a fixed day-first
        /// pattern.
        /// </summary>
        public override string ToString()
        {
            return "HistoryQuoteDateTime=" + Time.ToString("dd.MM.yyyy H:mm:ss.fffffff") + " " +
                string.Format("BidPrice={0} ", BidPrice) +
                string.Format("AskPrice={0} ", AskPrice) +
                string.Format("Volume={0} ", Volume) +
                string.Format("SessionType={0} ", Session) +
                string.Format("LastQuoteId={0} ", LastQuoteId);
        }
    }
}
