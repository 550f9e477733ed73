/*
 * Fixes the byte layout of one stored trade, which TradeSerializer copies straight to and from
 * files. The offsets are explicit and packed, with single bytes between the numbers: AgressorFlag
 * sits at 24 and Session at 29. LastQuoteId's 4 bytes starting at 30 give the size of 34. Changing
 * any offset or the size changes the file format.
 */
using System;
using System.Runtime.InteropServices;

namespace BinaryRecords
{
    [StructLayout(LayoutKind.Explicit, Size = 34)]
    [cb.Preserve]
    internal struct TradeRecord
    {
        [FieldOffset(0)]
        public readonly DateTime Time;

        [FieldOffset(8)]
        public readonly double Price;

        [FieldOffset(16)]
        public readonly double Size;

        [FieldOffset(24)]
        public readonly byte AgressorFlag;

        /// <summary>
        /// Both this int and LastQuoteId start right after a single byte, so neither one is
        /// aligned.
        /// </summary>
        [FieldOffset(25)]
        public readonly int BuyerSellerId;

        [FieldOffset(29)]
        public readonly byte Session;

        [FieldOffset(30)]
        public readonly int LastQuoteId;

        public TradeRecord(
            DateTime dateTime,
            double price,
            double size,
            byte agressor,
            int buyerSellerId,
            byte session,
            int lastQuoteId
        )
        {
            Time = dateTime;
            Price = price;
            Size = size;
            AgressorFlag = agressor;
            BuyerSellerId = buyerSellerId;
            Session = session;
            LastQuoteId = lastQuoteId;
        }

        /// <summary>
        /// Numbers are formatted with the current culture, and the time uses a fixed day-first
        /// pattern.
        /// </summary>
        public override string ToString()
        {
            return "HistoryTradeDateTime=" + Time.ToString("dd.MM.yyyy H:mm:ss.fffffff") + " " +
                string.Format("Price={0} ", Price) +
                string.Format("Size={0} ", Size) +
                string.Format("AgressorFlag={0} ", AgressorFlag) +
                string.Format("BuyerSellerId={0} ", BuyerSellerId) +
                string.Format("SessionType={0} ", Session) +
                string.Format("LastQuoteId={0} ", LastQuoteId);
        }
    }
}
