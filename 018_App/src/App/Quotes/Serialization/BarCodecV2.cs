/*
 * Decodes a byte buffer of fixed-size history records into HistoryRecord objects and writes single
 * records back, for tick data (period 0), daily bars (period 1440) and other bar periods. Each
 * record is an 8-byte time followed by a trade or bid/ask body, prices are Int32 values scaled by
 * a power of ten from priceScales, and each read helper advances a shared offset by exactly the
 * bytes it consumes. Compared with BarCodecV1, trade ticks carry a status byte after the contract
 * type, both daily layouts end with a scaled reserved value, and decoded intraday bars get copies
 * of their rows as totals. Decode reads its layout and precision from the buffer header, while
 * WriteRecord takes them from a HistoryCatalog, so both must agree.
 */
using App.MarketHistory;

namespace App.Quotes.Serialization {
    internal class BarCodecV2 : IBarCodec {
        internal const int FormatCodeB = 113;
        /// <summary>
        /// Fixed widths of the two tick text fields; both directions always step over the full
        /// width.
        /// </summary>
        private const int MpidLength = 4;
        private const int ExchangeLength = 4;

        /// <summary>
        /// These are BarCodecV1's sums plus the extra fields: a trade tick is 33 + 1 status byte =
        /// 34, a daily trade record 92 + 4 reserved = 96, and a daily bid/ask record 100 + 4 = 104.
        /// Bid/ask ticks (49) and other periods (45 and 53) are the same size.
        /// </summary>
        int IBarCodec.GetRecordSize(int period, int isTrade) {
            if (period == 0)
                return isTrade != 0 ? 34 : 49;
            return period == 1440 ? (isTrade != 0 ? 96 : 104) : (isTrade != 0 ? 45 : 53);
        }

        /// <summary>
        /// Reads a 20-byte quote: scaled Int32 price, double size and two 4-byte text fields, each
        /// empty when its first byte is zero. At precision 3 a stored 5000 gives 5.0.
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
        /// Reads open, high, low and close as four scaled Int32 values, 16 bytes.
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

        /// <summary>
        /// Reads one scaled Int32 as a double, 4 bytes. It supplies the reserved value that ends
        /// each daily record; a stored 250 at precision 2 reads back as 2.5.
        /// </summary>
        private static double ReadScaledValue(byte[] bytes, int precision, ref int offset) {
            double result = System.BitConverter.ToInt32(bytes, offset) / priceScales[precision];
            offset = offset + 4;
            return result;
        }

        /// <summary>
        /// Overwrites rec[0] to rec[2] with three unscaled Int64 values, 24 bytes.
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
        /// Overwrites rec[0] to rec[2] with three unscaled doubles, 24 bytes.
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
        /// Reads byte 21 as the layout flag (1 means trade data) and byte 22 as the precision
        /// index, then walks records from byte 23 until the buffer ends. The buffer length should
        /// be 23 plus whole records, because a partial record at the end makes BitConverter throw.
        /// The exception is passed on unchanged.
        /// </summary>
        System.Collections.Generic.List<HistoryRecord> IBarCodec.Decode(byte[] bytes, int period, int serverOffset) {
            System.Collections.Generic.List<HistoryRecord> barsList = new System.Collections.Generic.List<HistoryRecord>();
            try {
                var position = 21; // data offset has to be 21
                bool fullBar = bytes[position++] == 1;
                int precision = bytes[position++];
                // Shared across all daily records and refilled for each one before it is passed to
                // HistoryRecord.
                long[] ticks = new long[3];
                double[] volumes = new double[3];
                byte contractType;
                int index1 = position;
                while (index1 < bytes.Length) {
                    long date = System.BitConverter.ToInt64(bytes, index1);
                    index1 = index1 + 8;
                    // The converted value serves as DateTime ticks for the range check and for the
                    // record time.
                    date = com.TalnoNor.Trading.util.Utils.tomilliseconds(date);
                    // A time outside this range skips the whole record, body included.
                    if (date >= 624511296000000000L && date <= 662380416000000000L) {
                        switch (period) {
                            case 0:
                                TickQuote bidTick = null;
                                TickQuote askTick = null;
                                TickQuote tradeTick = null;
                                int tickOpenInterest;
                                // Trade tick body: quote, open interest, contract type and status,
                                // 26 bytes.
                                if (fullBar) {
                                    bidTick = TickQuote.Empty;
                                    askTick = TickQuote.Empty;
                                    tradeTick = ReadTickQuote(bytes, precision, ref index1);
                                    tickOpenInterest = System.BitConverter.ToInt32(bytes, index1);
                                    index1 += 4;
                                    contractType = bytes[index1++];
                                    // The status byte comes after the contract type and exists
                                    // only in the trade layout, so trade ticks are 34 bytes while
                                    // bid/ask ticks stay at 49.
                                    tradeTick.Status = bytes[index1++];
                                    // A negative trade price drops the record, and the loop
                                    // carries on from the next record because the offset is
                                    // already past this one.
                                    if (tradeTick.Price < 0.0) break;
                                } else {
                                    tradeTick = TickQuote.Empty;
                                    bidTick = ReadTickQuote(bytes, precision, ref index1);
                                    askTick = ReadTickQuote(bytes, precision, ref index1);
                                    tickOpenInterest = 0;
                                    contractType = bytes[index1++];
                                    // Kept when at least one of the bid and ask prices is
                                    // non-negative.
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
                                // Daily trade body: OHLC, three Int64 counts, three doubles, total
                                // OHLC, open interest and reserved, 88 bytes.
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
                                    // Reserved follows open interest as the last 4 bytes of both
                                    // daily layouts and uses the same precision scaling as prices.
                                    reserved = ReadScaledValue(bytes, precision, ref index1);
                                    // The record is dropped only when all eight trade prices are
                                    // negative.
                                    if (tradeRow.Open < 0.0 && tradeRow.High < 0.0 && tradeRow.Low < 0.0 && tradeRow.Close < 0.0 && tradeTotal.Open < 0.0 && tradeTotal.High < 0.0 && tradeTotal.Low < 0.0 && tradeTotal.Close < 0.0) break;
                                } else {
                                    tradeRow = OhlcRow.Empty;
                                    bidRow = ReadOhlcRow(bytes, precision, ref index1);
                                    bidTotal = ReadOhlcRow(bytes, precision, ref index1);
                                    tradeTotal = OhlcRow.Empty;
                                    askRow = ReadOhlcRow(bytes, precision, ref index1);
                                    askTotal = ReadOhlcRow(bytes, precision, ref index1);
                                    // The bid/ask layout stores no volumes, so the shared array is
                                    // cleared to keep values from an earlier trade record out of
                                    // this one.
                                    volumes[0] = volumes[1] = volumes[2] = 0.0;
                                    ReadInt64Triple(bytes, precision, ref index1, ticks);
                                    dailyOpenInterest = System.BitConverter.ToInt32(bytes, index1);
                                    index1 += 4;
                                    reserved = ReadScaledValue(bytes, precision, ref index1);
                                    // The record is dropped only when all sixteen bid and ask
                                    // prices are negative.
                                    if (bidRow.Open < 0.0 && bidRow.High < 0.0 && bidRow.Low < 0.0 && bidRow.Close < 0.0 && askRow.Open < 0.0 && askRow.High < 0.0 && askRow.Low < 0.0 && askRow.Close < 0.0 && bidTotal.Open < 0.0 && bidTotal.High < 0.0 && bidTotal.Low < 0.0 && bidTotal.Close < 0.0 && askTotal.Open < 0.0 && askTotal.High < 0.0 && askTotal.Low < 0.0 && askTotal.Close < 0.0) break;
                                }
                                System.DateTime dateTime = System.DateTime.MaxValue;
                                if (date > dateTime.Ticks) return barsList;
                                var item = new HistoryRecord(bidRow, askRow, tradeRow, bidTotal, askTotal, tradeTotal, new System.DateTime(date), volumes, ticks, dailyOpenInterest);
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
                                // Intraday trade body: OHLC, double volume, Int64 ticks, open
                                // interest and contract type, 37 bytes, with no status or reserved
                                // field.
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
                                    if (barTrade.Open < 0.0 && barTrade.High < 0.0 && barTrade.Low < 0.0 && barTrade.Close < 0.0) break;
                                } else {
                                    barTrade = OhlcRow.Empty;
                                    barBid = ReadOhlcRow(bytes, precision, ref index1);
                                    barAsk = ReadOhlcRow(bytes, precision, ref index1);
                                    // Bid/ask bars have no stored volume, so it is set to zero;
                                    // the body is 45 bytes.
                                    volume = 0.0;
                                    barTicks = System.BitConverter.ToInt64(bytes, index1);
                                    index1 += 8;
                                    barOpenInterest = System.BitConverter.ToInt32(bytes, index1);
                                    index1 += 4;
                                    contractType = bytes[index1++];
                                    // The record is dropped only when all eight bid and ask prices
                                    // are negative.
                                    if (barBid.Open < 0.0 && barBid.High < 0.0 && barBid.Low < 0.0 && barBid.Close < 0.0 && barAsk.Open < 0.0 && barAsk.High < 0.0 && barAsk.Low < 0.0 && barAsk.Close < 0.0) break;
                                }
                                System.DateTime dateTime2 = System.DateTime.MaxValue;
                                if (date > dateTime2.Ticks) return barsList;
                                var item2 = new HistoryRecord(barBid, barAsk, barTrade, new System.DateTime(date), volume, barTicks, barOpenInterest);
                                item2.ContractType = new byte?(contractType);
                                // Intraday layouts store no totals, so each total is set from
                                // Clone() of the matching row, including the empty row for the
                                // side the layout lacks.
                                item2.BidRowTotal = (OhlcRow)barBid.Clone();
                                item2.AskRowTotal = (OhlcRow)barAsk.Clone();
                                item2.TradeRowTotal = (OhlcRow)barTrade.Clone();
                                barsList.Add(item2);
                                break;
                        }
                    } else {
                        // The time bytes are already read, so the skip is the record size minus 8;
                        // a daily trade record skips 96 − 8 = 88 bytes.
                        index1 += ((IBarCodec)this).GetRecordSize(period, fullBar ? 1 : 0) - 8;
                    }
                }
                return barsList;
            } catch (System.Exception) {
                throw;
            }
        }

        /// <summary>
        /// Scales by the power of ten for info.Offset and writes the rounded Int32; a Reserved
        /// value of 2.5 at precision 2 is written as 250.
        /// </summary>
        private static void WriteScaledValue(double value, byte[] bytes, ref int offset, Charting3.HistoryCatalog info) {
            global::Charting.ByteCodec.WriteInt32(bytes, ref offset, (int)System.Math.Round(value * priceScales[info.Offset]));
        }

        /// <summary>
        /// Writes a tick quote in ReadTickQuote's 20-byte order. Null or empty text skips its 4
        /// bytes without writing, so it reads back as empty only if those bytes are already zero.
        /// The scaled price must fit in an Int32.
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
        /// Writes the four prices scaled and rounded to Int32, 16 bytes, in open, high, low, close
        /// order.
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
        /// 1 ? 1 : 0). info.Width plays the period, info.Version == 1 the trade layout, and
        /// info.Offset the precision, which must match header bytes 21 and 22 of the buffer Decode
        /// later reads.
        /// </summary>
        void IBarCodec.WriteRecord(HistoryRecord @record, byte[] bytes, ref int offset, Charting3.HistoryCatalog info) {
            // The time goes through Utils.aaqe on write. The reader applies Utils.FromStoredTime.
            global::Charting.ByteCodec.WriteInt64(bytes, ref offset, com.TalnoNor.Trading.util.Utils.toTicks(@record.Time.Ticks));
            if (info.Width == 0) {
                if (info.Version == 1) {
                    WriteRow(@record.TradeTick, bytes, ref offset, info);
                    global::Charting.ByteCodec.WriteInt32(bytes, ref offset, @record.OpenInterest);
                    // The contract type defaults to 1 when none is set, and the trade status byte
                    // follows it.
                    bytes[offset++] = @record.ContractType.GetValueOrDefault((byte)1);
                    bytes[offset++] = @record.TradeTick.Status;
                } else {
                    WriteRow(@record.BidTick, bytes, ref offset, info);
                    WriteRow(@record.AskTick, bytes, ref offset, info);
                    // Bid/ask ticks end with the contract type alone, with no status byte.
                    bytes[offset++] = @record.ContractType.GetValueOrDefault((byte)1);
                }
            } else if (info.Width == 1440) {
                if (info.Version == 1) {
                    WriteRow(@record.TradeRow, bytes, ref offset, info);
                    // The three Int64 counts go in the order Decode reads into its ticks array.
                    global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.Ticks);
                    global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.AskTicks);
                    global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.TradeTicks);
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
                // Both daily layouts end with open interest and then the scaled reserved value,
                // giving 96 and 104 bytes.
                global::Charting.ByteCodec.WriteInt32(bytes, ref offset, @record.OpenInterest);
                WriteScaledValue(@record.Reserved, bytes, ref offset, info);
            } else {
                if (info.Version == 1) {
                    WriteRow(@record.TradeRow, bytes, ref offset, info);
                    // Only the trade layout stores volume.
                    global::Charting.ByteCodec.WriteDouble(bytes, ref offset, @record.Volume);
                } else {
                    WriteRow(@record.BidRow, bytes, ref offset, info);
                    WriteRow(@record.AskRow, bytes, ref offset, info);
                }
                global::Charting.ByteCodec.WriteInt64(bytes, ref offset, @record.Ticks);
                global::Charting.ByteCodec.WriteInt32(bytes, ref offset, @record.OpenInterest);
                // The contract-type byte defaults to 1 and ends every intraday record.
                bytes[offset++] = @record.ContractType.GetValueOrDefault((byte)1);
            }
        }

        /// <summary>
        /// Power-of-ten scale for precision index 0 to 9, shared by every scaled read and write; an
        /// index outside that range throws IndexOutOfRangeException.
        /// </summary>
        private static double[] priceScales = new double[] { 1d, 10d, 100d, 1000d, 10000d, 100000d, 1e+06, 1e+07, 1e+08, 1e+09 };
    }
}
