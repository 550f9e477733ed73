/*
 * Decodes a byte buffer of history records into HistoryRecord objects and writes single records
 * back into a buffer. It handles tick data (period 0), daily bars (period 1440) and any other bar
 * period. Each record is an 8-byte time followed by a body whose layout depends on the period and
 * on whether it holds trade data or separate bid and ask data, and GetRecordSize gives the full
 * byte length of each layout. Prices are stored as Int32 values scaled by a power of ten chosen
 * from priceScales by a precision index. Every read helper advances a shared offset by exactly the
 * bytes it consumes. Decode takes its layout flag and precision from the buffer header, while
 * WriteRecord takes period, layout and precision from a HistoryCatalog, so both sides must agree
 * for a record to read back as written.
 */
using App.MarketHistory;

namespace App.Quotes.Serialization {
    internal class BarCodecV1 : IBarCodec {
        internal const int FormatCodeA = 112;
        /// <summary>
        /// Fixed byte widths of the two text fields in each tick quote; reader and writer always
        /// step over exactly these widths, whether or not any text is present.
        /// </summary>
        private const int MpidLength = 4;
        private const int ExchangeLength = 4;

        /// <summary>
        /// Returns the byte length of one whole record, including its 8-byte time; a nonzero
        /// isTrade selects the trade layout. The sums follow the read order: a trade tick is 8 + 20
        /// for the quote (4 price, 8 size, 4 + 4 text) + 4 open interest + 1 contract type = 33,
        /// and a bid/ask tick is 8 + 20 + 20 + 1 = 49. A daily trade record is 8 + 16 + 24 + 24 +
        /// 16 + 4 = 92, a daily bid/ask record 8 + 64 + 24 + 4 = 100, and other periods come to 45
        /// and 53.
        /// </summary>
        int IBarCodec.GetRecordSize(int period, int isTrade) {
            if (period == 0)
                return isTrade != 0 ? 33 : 49;
            return period == 1440 ? (isTrade != 0 ? 92 : 100) : (isTrade != 0 ? 45 : 53);
        }

        /// <summary>
        /// Reads one 20-byte tick quote: a scaled Int32 price, an unscaled double size, then two
        /// fixed 4-byte text fields, each taken as empty when its first byte is zero. At precision
        /// 2 a stored 1234 gives a price of 12.34.
        /// </summary>
        private static TickQuote ReadTickQuote(byte[] bytes, int precision, ref int offset) {
            double num = priceScales[precision];
            double price = System.BitConverter.ToInt32(bytes, offset) / num;
            offset = offset + 4;
            double size = System.BitConverter.ToDouble(bytes, offset);
            offset = offset + 8;
            string mpid = bytes[offset] == 0 ? "" : global::Charting.ByteCodec.ReadString(bytes, offset, MpidLength);
            offset = offset + MpidLength;
            string exchange = bytes[offset] == 0 ? "" : global::Charting.ByteCodec.ReadString(bytes, offset, ExchangeLength);
            offset = offset + ExchangeLength;
            return new TickQuote(price, size, mpid, exchange);
        }

        /// <summary>
        /// Reads four scaled Int32 prices in open, high, low, close order, 16 bytes in all,
        /// dividing each by the same power of ten.
        /// </summary>
        private static OhlcRow ReadOhlcRow(byte[] bytes, int precision, ref int offset) {
            double num = priceScales[precision];
            double open = System.BitConverter.ToInt32(bytes, offset) / num;
            offset = offset + 4;
            double high = System.BitConverter.ToInt32(bytes, offset) / num;
            offset = offset + 4;
            double low = System.BitConverter.ToInt32(bytes, offset) / num;
            offset = offset + 4;
            double close = System.BitConverter.ToInt32(bytes, offset) / num;
            offset = offset + 4;
            return new OhlcRow(open, high, low, close);
        }

        private static double ReadScaledValue(byte[] bytes, int precision, ref int offset) {
            double result = System.BitConverter.ToInt32(bytes, offset) / priceScales[precision];
            offset = offset + 4;
            return result;
        }

        /// <summary>
        /// Fills rec[0] to rec[2] with three Int64 values taken in order, 24 bytes, with no
        /// scaling; the caller's array is overwritten in place.
        /// </summary>
        private static void ReadInt64Triple(byte[] bytes, int precision, ref int offset, long[] rec) {
            rec[0] = System.BitConverter.ToInt64(bytes, offset);
            offset = offset + 8;
            rec[1] = System.BitConverter.ToInt64(bytes, offset);
            offset = offset + 8;
            rec[2] = System.BitConverter.ToInt64(bytes, offset);
            offset = offset + 8;
        }

        /// <summary>
        /// Fills rec[0] to rec[2] with three doubles, 24 bytes, unscaled and overwritten in place.
        /// </summary>
        private static void ReadDoubleTriple(byte[] bytes, int precision, ref int offset, double[] rec) {
            rec[0] = System.BitConverter.ToDouble(bytes, offset);
            offset = offset + 8;
            rec[1] = System.BitConverter.ToDouble(bytes, offset);
            offset = offset + 8;
            rec[2] = System.BitConverter.ToDouble(bytes, offset);
            offset = offset + 8;
        }

        /// <summary>
        /// Walks the buffer one record at a time from byte 23 to the end and returns the records it
        /// keeps. Byte 21 selects the layout (1 means trade data, any other value bid/ask), byte 22
        /// is the precision index, and the earlier bytes are not read here. The loop stops only at
        /// the buffer end, so the length should be 23 plus a whole number of records. A trailing
        /// partial record makes BitConverter throw, and the exception reaches the caller unchanged.
        /// </summary>
        System.Collections.Generic.List<HistoryRecord> IBarCodec.Decode(byte[] bytes, int period, int serverOffset) {
            System.Collections.Generic.List<HistoryRecord> barsList = new System.Collections.Generic.List<HistoryRecord>();
            try {
                var position = 21; // data offset has to be 21
                bool fullBar = bytes[position++] == 1;
                int precision = bytes[position++];
                // Created once and refilled for every daily record, then passed to each daily
                // HistoryRecord constructor.
                long[] ticks = new long[3];
                double[] volumes = new double[3];
                byte contractType;
                int index1 = position;
                while (index1 < bytes.Length) {
                    long date = System.BitConverter.ToInt64(bytes, index1);
                    index1 = index1 + 8;
                    // The stored value is passed through Utils.tomilliseconds, and the result is
                    // used both for the range check and as DateTime ticks.
                    date = com.TalnoNor.Trading.util.Utils.tomilliseconds(date);
                    // A record with a time outside this range is not parsed. Its body is skipped
                    // using the record size, so the next read starts at the following record.
                    if (date >= 624511296000000000L && date <= 662380416000000000L) {
                        switch (period) {
                            case 0:
                                TickQuote bidTick = null;
                                TickQuote askTick = null;
                                TickQuote tradeTick = null;
                                int tickOpenInterest;
                                // Trade layout: bid and ask stay empty, and only the trade quote,
                                // open interest and contract type are read, 25 body bytes.
                                if (fullBar) {
                                    bidTick = TickQuote.Empty;
                                    askTick = TickQuote.Empty;
                                    tradeTick = ReadTickQuote(bytes, precision, ref index1);
                                    tickOpenInterest = System.BitConverter.ToInt32(bytes, index1);
                                    index1 += 4;
                                    contractType = bytes[index1++];
                                    // A negative trade price drops the record. The offset already
                                    // points past it, so break leaves the switch and the loop
                                    // continues with the next record.
                                    if (tradeTick.Price < 0.0) break;
                                } else {
                                    tradeTick = TickQuote.Empty;
                                    bidTick = ReadTickQuote(bytes, precision, ref index1);
                                    askTick = ReadTickQuote(bytes, precision, ref index1);
                                    tickOpenInterest = 0;
                                    contractType = bytes[index1++];
                                    // A bid/ask tick is dropped only when both prices are
                                    // negative; one valid side keeps it.
                                    if (bidTick.Price < 0.0 && askTick.Price < 0.0) break;
                                }
                                HistoryRecord tickRecord = new HistoryRecord(bidTick, askTick, tradeTick, new System.DateTime(date), tickOpenInterest);
                                tickRecord.ContractType = new byte?(contractType);
                                barsList.Add(tickRecord);
                                break;
                            case 1440:
                                OhlcRow bidRow = null;
                                OhlcRow askRow = null;
                                OhlcRow tradeRow = null;
                                OhlcRow bidTotal = null;
                                OhlcRow askTotal = null;
                                OhlcRow tradeTotal = null;
                                int dailyOpenInterest;
                                double reserved;
                                // Daily trade body order: trade OHLC, three Int64 counts, three
                                // doubles, a second trade OHLC, then open interest, 84 bytes. This
                                // is the order in which WriteRecord writes them.
                                if (fullBar) {
                                    bidRow = OhlcRow.Empty;
                                    askRow = OhlcRow.Empty;
                                    tradeRow = ReadOhlcRow(bytes, precision, ref index1);
                                    ReadInt64Triple(bytes, precision, ref index1, ticks);
                                    ReadDoubleTriple(bytes, precision, ref index1, volumes);
                                    bidTotal = OhlcRow.Empty;
                                    askTotal = OhlcRow.Empty;
                                    tradeTotal = ReadOhlcRow(bytes, precision, ref index1);
                                    dailyOpenInterest = System.BitConverter.ToInt32(bytes, index1);
                                    index1 += 4;
                                    // The daily layouts store no reserved value (sizes 92 and
                                    // 100), so it reads back as zero.
                                    reserved = 0.0;
                                    // Dropped only when all eight trade prices are negative.
                                    if (tradeRow.Open < 0.0 && tradeRow.High < 0.0 && tradeRow.Low < 0.0 && tradeRow.Close < 0.0 && tradeTotal.Open < 0.0 && tradeTotal.High < 0.0 && tradeTotal.Low < 0.0 && tradeTotal.Close < 0.0) break;
                                } else {
                                    // Daily bid/ask order is bid row, bid total, ask row, ask
                                    // total. The volumes are zeroed because this layout stores
                                    // none, and otherwise the previous trade record's values would
                                    // remain in the shared array.
                                    tradeRow = OhlcRow.Empty;
                                    bidRow = ReadOhlcRow(bytes, precision, ref index1);
                                    bidTotal = ReadOhlcRow(bytes, precision, ref index1);
                                    tradeTotal = OhlcRow.Empty;
                                    askRow = ReadOhlcRow(bytes, precision, ref index1);
                                    askTotal = ReadOhlcRow(bytes, precision, ref index1);
                                    volumes[0] = volumes[1] = volumes[2] = 0.0;
                                    ReadInt64Triple(bytes, precision, ref index1, ticks);
                                    dailyOpenInterest = System.BitConverter.ToInt32(bytes, index1);
                                    index1 += 4;
                                    reserved = 0.0;
                                    // Dropped only when all sixteen bid and ask prices are
                                    // negative.
                                    if (bidRow.Open < 0.0 && bidRow.High < 0.0 && bidRow.Low < 0.0 && bidRow.Close < 0.0 && askRow.Open < 0.0 && askRow.High < 0.0 && askRow.Low < 0.0 && askRow.Close < 0.0 && bidTotal.Open < 0.0 && bidTotal.High < 0.0 && bidTotal.Low < 0.0 && bidTotal.Close < 0.0 && askTotal.Open < 0.0 && askTotal.High < 0.0 && askTotal.Low < 0.0 && askTotal.Close < 0.0) break;
                                }
                                System.DateTime dateTime = System.DateTime.MaxValue;
                                if (date > dateTime.Ticks) return barsList;
                                var item = new HistoryRecord(bidRow, askRow, tradeRow, bidTotal, askTotal, tradeTotal, new System.DateTime(date), volumes, ticks, dailyOpenInterest);
                                // Daily layouts carry no contract-type byte, so only Reserved is
                                // set on daily records.
                                item.Reserved = reserved;
                                barsList.Add(item);
                                break;
                            default:
                                OhlcRow barBid = null;
                                OhlcRow barAsk = null;
                                OhlcRow barTrade = null;
                                double volume;
                                long barTicks;
                                int barOpenInterest;
                                // Intraday trade body: OHLC, double volume, Int64 ticks, Int32
                                // open interest and a contract-type byte, 37 bytes.
                                if (fullBar) {
                                    barBid = OhlcRow.Empty;
                                    barAsk = OhlcRow.Empty;
                                    barTrade = ReadOhlcRow(bytes, precision, ref index1);
                                    volume = System.BitConverter.ToDouble(bytes, index1);
                                    index1 += 8;
                                    barTicks = System.BitConverter.ToInt64(bytes, index1);
                                    index1 += 8;
                                    barOpenInterest = System.BitConverter.ToInt32(bytes, index1);
                                    index1 += 4;
                                    contractType = bytes[index1++];
                                    // Dropped only when all four trade prices are negative.
                                    if (barTrade.Open < 0.0 && barTrade.High < 0.0 && barTrade.Low < 0.0 && barTrade.Close < 0.0) break;
                                } else {
                                    barTrade = OhlcRow.Empty;
                                    barBid = ReadOhlcRow(bytes, precision, ref index1);
                                    barAsk = ReadOhlcRow(bytes, precision, ref index1);
                                    // Bid/ask bars store no volume, so it is fixed at zero; the
                                    // body is 16 + 16 + 8 + 4 + 1 = 45 bytes.
                                    volume = 0.0;
                                    barTicks = System.BitConverter.ToInt64(bytes, index1);
                                    index1 += 8;
                                    barOpenInterest = System.BitConverter.ToInt32(bytes, index1);
                                    index1 += 4;
                                    contractType = bytes[index1++];
                                    // Dropped only when all eight bid and ask prices are negative.
                                    if (barBid.Open < 0.0 && barBid.High < 0.0 && barBid.Low < 0.0 && barBid.Close < 0.0 && barAsk.Open < 0.0 && barAsk.High < 0.0 && barAsk.Low < 0.0 && barAsk.Close < 0.0) break;
                                }
                                System.DateTime dateTime2 = System.DateTime.MaxValue;
                                if (date > dateTime2.Ticks) return barsList;
                                var item2 = new HistoryRecord(barBid, barAsk, barTrade, new System.DateTime(date), volume, barTicks, barOpenInterest);
                                item2.ContractType = new byte?(contractType);
                                barsList.Add(item2);
                                break;
                        }
                    } else {
                        // The 8 time bytes are already consumed, so only the rest is skipped: for
                        // a daily bid/ask record that is 100 − 8 = 92 bytes. This keeps records
                        // aligned only while GetRecordSize matches the read layouts exactly.
                        index1 += ((IBarCodec)this).GetRecordSize(period, fullBar ? 1 : 0) - 8;
                    }
                }
                return barsList;
            } catch (System.Exception) {
                throw;
            }
        }

        /// <summary>
        /// Writes a tick quote in the 20-byte order ReadTickQuote expects, using info.Offset as the
        /// precision index. Null or empty text leaves its 4 bytes as they were, so it reads back as
        /// empty only if the buffer already holds a zero there. The scaled price must fit in an
        /// Int32: 2148 at precision 6 already exceeds it.
        /// </summary>
        private void WriteRow(TickQuote row, byte[] bytes, ref int offset, Charting3.HistoryCatalog info) {
            double num = priceScales[info.Offset];
            global::Charting.ByteCodec.WriteInt32(bytes, ref offset, (int)System.Math.Round(row.Price * num));
            global::Charting.ByteCodec.WriteDouble(bytes, ref offset, row.Size);
            if (!string.IsNullOrEmpty(row.Mpid))
                global::Charting.ByteCodec.WriteFixedString(bytes, ref offset, row.Mpid, MpidLength);
            else
                offset = offset + MpidLength;
            if (!string.IsNullOrEmpty(row.Exchange))
                global::Charting.ByteCodec.WriteFixedString(bytes, ref offset, row.Exchange, ExchangeLength);
            else
                offset = offset + ExchangeLength;
        }

        /// <summary>
        /// Writes open, high, low and close as scaled Int32 values rounded with Math.Round, 16
        /// bytes, in the order ReadOhlcRow reads them.
        /// </summary>
        private void WriteRow(OhlcRow row, byte[] bytes, ref int offset, Charting3.HistoryCatalog info) {
            double num = priceScales[info.Offset];
            global::Charting.ByteCodec.WriteInt32(bytes, ref offset, (int)System.Math.Round(row.Open * num));
            global::Charting.ByteCodec.WriteInt32(bytes, ref offset, (int)System.Math.Round(row.High * num));
            global::Charting.ByteCodec.WriteInt32(bytes, ref offset, (int)System.Math.Round(row.Low * num));
            global::Charting.ByteCodec.WriteInt32(bytes, ref offset, (int)System.Math.Round(row.Close * num));
        }

        /// <summary>
        /// Writes one record at offset and advances it by GetRecordSize(info.Width, info.Version ==
        /// 1 ? 1 : 0) bytes; the buffer must have room for the whole record. info.Width acts as the
        /// period, and info.Version == 1 selects the trade layout, which Decode recognises only
        /// through header byte 21 being 1.
        /// </summary>
        void IBarCodec.WriteRecord(HistoryRecord @record, byte[] bytes, ref int offset, Charting3.HistoryCatalog info) {
            // The time is passed through Utils.ToStoredTicks (ticks to Unix milliseconds) before storing. The reader applies Utils.FromStoredTime
            // on load.
            global::Charting.ByteCodec.WriteInt64(bytes, ref offset, com.TalnoNor.Trading.util.Utils.toTicks(@record.Time.Ticks));
            if (info.Width == 0) {
                if (info.Version == 1) {
                    WriteRow(@record.TradeTick, bytes, ref offset, info);
                    global::Charting.ByteCodec.WriteInt32(bytes, ref offset, @record.OpenInterest);
                } else {
                    WriteRow(@record.BidTick, bytes, ref offset, info);
                    WriteRow(@record.AskTick, bytes, ref offset, info);
                }
                // A record with no contract type is stored as 1.
                bytes[offset++] = @record.ContractType.GetValueOrDefault((byte)1);
            } else if (info.Width == 1440) {
                if (info.Version == 1) {
                    WriteRow(@record.TradeRow, bytes, ref offset, info);
                    // Ticks, AskTicks and TradeTicks fill the three Int64 slots that Decode reads
                    // back into its shared ticks array.
                    global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.Ticks);
                    global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.AskTicks);
                    global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.TradeTicks);
                    // The three volumes go in the same order and are read back into the shared
                    // volumes array.
                    global::Charting.ByteCodec.WriteDouble(bytes, ref offset, @record.Volume);
                    global::Charting.ByteCodec.WriteDouble(bytes, ref offset, @record.AskVolume);
                    global::Charting.ByteCodec.WriteDouble(bytes, ref offset, @record.TradeVolume);
                    WriteRow(@record.TradeRowTotal, bytes, ref offset, info);
                } else {
                    WriteRow(@record.BidRow, bytes, ref offset, info);
                    WriteRow(@record.BidRowTotal, bytes, ref offset, info);
                    WriteRow(@record.AskRow, bytes, ref offset, info);
                    WriteRow(@record.AskRowTotal, bytes, ref offset, info);
                    global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.Ticks);
                    global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.AskTicks);
                    global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.TradeTicks);
                }
                // Open interest closes both daily layouts; no contract-type byte follows.
                global::Charting.ByteCodec.WriteInt32(bytes, ref offset, @record.OpenInterest);
            } else {
                if (info.Version == 1) {
                    WriteRow(@record.TradeRow, bytes, ref offset, info);
                    // Only the trade layout stores a volume; bid/ask bars read theirs back as
                    // zero.
                    global::Charting.ByteCodec.WriteDouble(bytes, ref offset, @record.Volume);
                } else {
                    WriteRow(@record.BidRow, bytes, ref offset, info);
                    WriteRow(@record.AskRow, bytes, ref offset, info);
                }
                global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.Ticks);
                global::Charting.ByteCodec.WriteInt32(bytes, ref offset, @record.OpenInterest);
                // The contract-type byte is the last byte of every intraday record and defaults to
                // 1.
                bytes[offset++] = @record.ContractType.GetValueOrDefault((byte)1);
            }
        }

        /// <summary>
        /// Scale for each precision index 0 to 9, where index n is ten to the power n; precision 3
        /// stores 1.234 as 1234. The reader and the writer share it, and any index outside 0 to 9
        /// throws IndexOutOfRangeException.
        /// </summary>
        private static double[] priceScales = new double[] { 1d, 10d, 100d, 1000d, 10000d, 100000d, 1e+06, 1e+07, 1e+08, 1e+09 };
    }
}
