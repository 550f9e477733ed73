/*
 * Converts trades to and from the version-1 trade file format: one version byte, followed by
 * back-to-back raw TradeRecord images of sizeof(TradeRecord) bytes each. Serialize and Deserialize
 * mirror each other, so a file written here reads back to the same records.
 */
using System.Collections.Generic;
using BinaryRecords;
using Charting3;

namespace HistorySerialization
{
    internal class TradeSerializer : HistorySerializer
    {

        public override byte ReaderVersion {
            get { return 1; }
        }
        public override unsafe byte[] Serialize(List<BaseInterval> history)
        {
            int length = history.Count;
            int writeSize = sizeof(TradeRecord);
            // An empty list gives a one-byte array that holds only the version.
            byte[] result = new byte[length * writeSize + 1];

            fixed (byte* intPtr = result)
            {
                *intPtr = ReaderVersion;

                int offset = 1;
                for (int i = 0; i < length; i++)
                {
                    *(TradeRecord*)(intPtr + offset) = history[i].ToTradeHistory();
                    offset += writeSize;
                }
            }

            return result;
        }

        public override unsafe List<BaseInterval> Deserialize(byte[] bytes, int period, long left, long right)
        {
            int structSize = sizeof(TradeRecord);
            // A length that is not one version byte plus whole records gives an empty list, and so
            // does an empty array, since -1 % size is -1 in C#. For example, 69 bytes with 34-byte
            // records hold exactly 2 records.
            if ((bytes.Length - 1) % structSize != 0)
            {
                return new List<BaseInterval>();
            }

            List<BaseInterval> quotes = new List<BaseInterval>((bytes.Length - 1) / structSize);
            fixed (byte* ptr = bytes)
            {
                int index = 1;

                while (index < bytes.Length)
                {
                    BaseInterval quote = new BaseInterval(*(TradeRecord*)(ptr + index));
                    index += structSize;
                    // Both bounds are inclusive, and records outside them are skipped but still
                    // stepped over.
                    if (quote.LeftTicks >= left && quote.LeftTicks <= right)
                    {
                        quotes.Add(quote);
                    }
                }
            }

            return quotes;
        }
    }
}
