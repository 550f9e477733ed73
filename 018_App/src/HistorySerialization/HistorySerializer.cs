/*
 * Serves as the base for the three binary formats and holds a registry that maps a format version
 * byte to one shared serializer of each kind. GetSerializer chooses the kind from the period and
 * history type: period 0 with history type 4 reads trades, period 0 with any other type reads
 * quotes, and every other period reads bars. Each registry holds only version 1, and an unknown
 * version gives null rather than throwing.
 */
using System.Collections.Generic;
using Charting3;

namespace HistorySerialization
{
    internal abstract class HistorySerializer
    {
        private const int TickPeriod = 0;
        private const int TradeHistoryType = 4;

        public abstract byte ReaderVersion
        {
            get;
        }
        /// <summary>
        /// The left and right values are tick bounds on each record's start, and both bounds are
        /// inclusive in the shown readers.
        /// </summary>
        public abstract List<BaseInterval> Deserialize(byte[] bytes, int period, long left, long right);
        public abstract byte[] Serialize(List<BaseInterval> history);

        /// <summary>
        /// Each instance is built once per type and shared by every caller, including parallel
        /// writers; the shown serializers keep no state between calls.
        /// </summary>
        static Dictionary<byte, HistorySerializer> tickReaders = new Dictionary<byte, HistorySerializer>
        {
             {1, new TradeSerializer() }
        };
        static Dictionary<byte, HistorySerializer> quoteReaders = new Dictionary<byte, HistorySerializer>
        {
            {1, new QuoteSerializer() }
        };
        static Dictionary<byte, HistorySerializer> barReaders = new Dictionary<byte, HistorySerializer>
        {
            {1, new BarSerializer() }
        };

        public static HistorySerializer GetTradeSerializer(byte readerVersion)
        {
            HistorySerializer result;
            tickReaders.TryGetValue(readerVersion, out result);
            return result;
        }
        public static HistorySerializer GetQuoteSerializer(byte readerVersion)
        {
            HistorySerializer result;
            quoteReaders.TryGetValue(readerVersion, out result);
            return result;
        }
        public static HistorySerializer GetBarSerializer(byte readerVersion)
        {
            HistorySerializer result;
            barReaders.TryGetValue(readerVersion, out result);
            return result;
        }

        public static HistorySerializer GetSerializer(byte readerVersion, int period, int historyType)
        {
            if (period == TickPeriod)
            {
                if (historyType != TradeHistoryType)
                    return GetQuoteSerializer(readerVersion);
                return GetTradeSerializer(readerVersion);
            }

            return GetBarSerializer(readerVersion);
        }
    }
}
