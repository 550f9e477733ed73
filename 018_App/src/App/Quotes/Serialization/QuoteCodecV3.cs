/*
 * Encodes and decodes history records in the same fixed-width shapes as the QuoteCodecV2 layout,
 * except that tick sizes and trade volumes are stored as 8-byte doubles rather than Int64, so
 * fractional quantities survive a round trip. Byte counts are unchanged, so nothing in the records
 * tells the two layouts apart, and a buffer must be decoded by the codec that wrote it. Decode
 * reads the layout flag and precision index at bytes 21 and 22, then walks records of the length
 * GetRecordSize returns. WriteRecord emits the matching shape for each record from the catalog's
 * Width and Version.
 */
using System;
using System.Collections.Generic;
using App.MarketHistory;
using Charting;
using com.TalnoNor.Trading.util;
using Charting3;


namespace App.Quotes.Serialization
{
    internal class QuoteCodecV3 : IBarCodec
    {
        internal const int FormatIdV3 = 111;
        /// <summary>
        /// TextDecode and TextEncode advance by a literal 4 after each text field, so these widths
        /// and those increments must change together.
        /// </summary>
        private const int MpidLength = 4;
        private const int ExchangeLength = 4;

        /// <summary>
        /// sizeof(double) equals sizeof(Int64), so these counts are 33 or 49 bytes for period 0, 92
        /// or 100 for 1440, and 45 or 53 otherwise, trade-only first. Each count includes the
        /// 8-byte timestamp and must stay in step with what Decode reads and WriteRecord writes.
        /// </summary>
        int IBarCodec.GetRecordSize(int period, int isTrade)
        {
            if (0 == period)
            {
                if(isTrade==0)   
                    return 8 + 2 * (sizeof(Int32) + 8 + 4 + 4) + 1;    //tick
                else
                    return 8 + (sizeof(Int32) + 8 + 4 + 4) + 4 + 1;    //tick
            }
            else if (1440 == period)
            {
                if (isTrade == 0)
                    return 8 + 4 * 4 * sizeof(Int32) + 3 * sizeof(Int64) + 4;
                else
                    return 8 + 2 * 4 * sizeof(Int32) + 3 * sizeof(Int64) + 3 * sizeof(double) + 4;
            }
            else
            {
                if (isTrade == 0)
                    return 8 + 2 * 4 * sizeof(Int32) + sizeof(Int64) + 4 + 1;
                else
                    return 8 + 4 * sizeof(Int32) + sizeof(double) + sizeof(Int64) + 4 + 1;
            }
        }

        /// <summary>
        /// Powers of ten from 10^0 to 10^9, indexed by precision. An index outside 0 to 9 throws
        /// IndexOutOfRangeException.
        /// </summary>
        static private double[] TDivs = new double[] { 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000};

        /// <summary>
        /// Reads one 20-byte tick section. The size is a raw double, so a stored 0.5 comes back as
        /// 0.5. The price is an Int32 divided by 10^precision, and a text field whose first byte is
        /// 0 becomes an empty string.
        /// </summary>
        private static TickQuote TextDecode(byte[] bytes, int precision, ref int offset)
        {
            double div = TDivs[precision];
            double price = BitConverter.ToInt32(bytes, offset) * 1.0 / div;
            offset += 4;
            double size = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            string mpid = bytes[offset] == 0 ? "" : ByteCodec.ReadString(bytes, offset, MpidLength);
            offset += 4;
            string exchange = bytes[offset] == 0 ? "": ByteCodec.ReadString(bytes, offset, ExchangeLength);
            offset += 4;
            return new TickQuote(price, size, mpid, exchange);
        }

        /// <summary>
        /// Reads four scaled Int32 prices in open, high, low, close order, 16 bytes in all. At
        /// precision 3, a stored 1500 becomes 1.5.
        /// </summary>
        private static OhlcRow RowDecode(byte[] bytes, int precision, ref int offset)
        {
            double div = TDivs[precision];
            double open = BitConverter.ToInt32(bytes, offset) * 1.0 / div;
            offset += 4;
            double high = BitConverter.ToInt32(bytes, offset) * 1.0 / div;
            offset += 4;
            double low = BitConverter.ToInt32(bytes, offset) * 1.0 / div;
            offset += 4;
            double close = BitConverter.ToInt32(bytes, offset) * 1.0 / div;
            offset += 4;
            return new OhlcRow(open, high, low, close);
        }

        /// <summary>
        /// Tick counts stay Int64 in this layout; only sizes and trade volumes are doubles.
        /// </summary>
        private static void TicksDecode(byte[] bytes, int precision, ref int offset, long[] rec)
        {
            rec[0] = BitConverter.ToInt64(bytes, offset);
            offset += 8;
            rec[1] = BitConverter.ToInt64(bytes, offset);
            offset += 8;
            rec[2] = BitConverter.ToInt64(bytes, offset);
            offset += 8;
        }

        /// <summary>
        /// Reads three raw doubles, so volumes keep any fraction they were written with.
        /// </summary>
        private static void VolumeDecode(byte[] bytes, int precision, ref int offset, double[] rec)
        {
            rec[0] = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            rec[1] = BitConverter.ToDouble(bytes, offset);
            offset += 8;
            rec[2] = BitConverter.ToDouble(bytes, offset);
            offset += 8;
        }

        List<HistoryRecord> IBarCodec.Decode(byte[] bytes, int period, int serveroffset)
        {
            // The exception from any read past the buffer end reaches the caller, so a truncated
            // buffer yields no list rather than a partial one.
            List<HistoryRecord> l_ret = new List<HistoryRecord>();
            try
            {
                int offset = 21;
                bool ismatch = bytes[offset] == 1;

                // This precision index scales every price in the buffer and must match the
                // info.Offset used by WriteRecord.
                int precision = bytes[offset + 1];
                offset += 2;
                // These are shared across loop passes. ticks and volumes are refilled for each
                // 1440 record before being passed on, and openinterest and reserved are reassigned
                // by each shape that uses them.
                long[] ticks = new long[3];
                double[] volumes = new double[3];
                byte reserved = 0;
                int openinterest = 0;
                while (offset < bytes.Length)
                {
                    long nowtime = BitConverter.ToInt64(bytes, offset);
                    offset += 8;
                    nowtime = Utils.tomilliseconds(nowtime);
                    // A timestamp outside 1980 to 2100 skips the whole record.
                    if (nowtime < new DateTime(1980, 1, 1).Ticks || nowtime > new DateTime(2100, 1, 1).Ticks)
                    {
                        // Subtracting the 8 timestamp bytes already read lands on the next record.
                        // A bid-and-ask record of period 1440, for example, skips 100 - 8 = 92
                        // bytes.
                        offset += ((IBarCodec)this).GetRecordSize(period, ismatch ? 1 : 0) - 8;
                        continue;
                    }


                    if (period == 0)
                    {
                        TickQuote bidquote = null;
                        TickQuote askquote = null;
                        TickQuote tradequote = null;
                        if (ismatch)
                        {
                            bidquote = TickQuote.Empty;
                            askquote = TickQuote.Empty;
                            // A trade-only tick record holds one text section, open interest and
                            // the contract byte: 25 bytes after the timestamp.
                            tradequote = TextDecode(bytes, precision, ref offset);
                            openinterest = BitConverter.ToInt32(bytes, offset);
                            offset += 4;
                            reserved = bytes[offset];
                            offset += 1;
                            if (tradequote.Price < 0)
                                continue;
                        }
                        else
                        {
                            tradequote = TickQuote.Empty;
                            bidquote = TextDecode(bytes, precision, ref offset);
                            askquote = TextDecode(bytes, precision, ref offset);
                            // The bid-and-ask tick layout stores no open interest, so 0 is passed.
                            openinterest = 0;
                            reserved = bytes[offset];
                            offset += 1;
                            // The record is skipped only when both sides are negative; one
                            // negative price still yields a record.
                            if (bidquote.Price < 0 && askquote.Price < 0)
                                continue;
                        }

                        HistoryRecord record = new HistoryRecord(bidquote, askquote, tradequote, new DateTime(nowtime), openinterest);
                        // The stored contract byte is kept as is; WriteRecord writes 1 when the
                        // record has none.
                        record.ContractType = reserved;

                        l_ret.Add(record);
                    }
                    else if (period == 1440)
                    {
                        OhlcRow bid = null;
                        OhlcRow ask = null;
                        OhlcRow trade = null;
                        OhlcRow bidtotal = null;
                        OhlcRow asktotal = null;
                        OhlcRow tradetotal = null;

                        if (ismatch)
                        {
                            bid = OhlcRow.Empty;
                            ask = OhlcRow.Empty;
                            // Trade-only 1440 order is the trade row, three Int64 tick counts,
                            // three double volumes, the trade total row and open interest, which
                            // is 84 bytes after the timestamp.
                            trade = RowDecode(bytes, precision, ref offset);
                            TicksDecode(bytes, precision, ref offset, ticks);
                            VolumeDecode(bytes, precision, ref offset, volumes);
                            bidtotal = OhlcRow.Empty;
                            asktotal = OhlcRow.Empty;
                            tradetotal = RowDecode(bytes, precision, ref offset);
                            openinterest = BitConverter.ToInt32(bytes, offset);
                            offset += 4;
                            if (trade.Open < 0 && trade.High < 0 && trade.Low < 0 && trade.Close < 0
                                && tradetotal.Open < 0 && tradetotal.High < 0 && tradetotal.Low < 0 && tradetotal.Close < 0)
                                continue;
                        }
                        else
                        {
                            trade = OhlcRow.Empty;
                            // Rows are interleaved with their totals (bid, bid total, ask, ask
                            // total), matching WriteRecord; changing the order here without
                            // changing it there mis-assigns all four rows.
                            bid = RowDecode(bytes, precision, ref offset);
                            bidtotal = RowDecode(bytes, precision, ref offset);
                            tradetotal = OhlcRow.Empty;
                            ask = RowDecode(bytes, precision, ref offset);
                            asktotal = RowDecode(bytes, precision, ref offset);
                            // No volumes are stored in this layout, so the shared array is zeroed
                            // rather than passed on with an earlier record's values.
                            volumes[0] = volumes[1] = volumes[2] = 0;
                            TicksDecode(bytes, precision, ref offset, ticks);
                            openinterest = BitConverter.ToInt32(bytes, offset);
                            offset += 4;
                            // The record is dropped only when all sixteen prices across the four
                            // rows are negative.
                            if (bid.Open < 0 && bid.High < 0 && bid.Low < 0 && bid.Close < 0
                                && ask.Open < 0 && ask.High < 0 && ask.Low < 0 && ask.Close < 0
                                && bidtotal.Open < 0 && bidtotal.High < 0 && bidtotal.Low < 0 && bidtotal.Close < 0
                                && asktotal.Open < 0 && asktotal.High < 0 && asktotal.Low < 0 && asktotal.Close < 0)
                                continue;
                        }

                        if (nowtime > DateTime.MaxValue.Ticks)
                            return l_ret;

                        HistoryRecord record = new HistoryRecord(bid, ask, trade, bidtotal, asktotal, tradetotal, new DateTime(nowtime), volumes, ticks, openinterest);

                        l_ret.Add(record);
                    }
                    else
                    {
                        OhlcRow bid = null;
                        OhlcRow ask = null;
                        OhlcRow trade = null;
                        double volume;
                        long tickcount;

                        if (ismatch)
                        {
                            bid = OhlcRow.Empty;
                            ask = OhlcRow.Empty;
                            trade = RowDecode(bytes, precision, ref offset);
                            // The trade-only bar volume is a double, followed by an Int64 tick
                            // count, open interest and the contract byte: 37 bytes after the
                            // timestamp.
                            volume = BitConverter.ToDouble(bytes, offset);
                            offset += 8;
                            tickcount = BitConverter.ToInt64(bytes, offset);
                            offset += 8;
                            openinterest = BitConverter.ToInt32(bytes, offset);
                            offset += 4;
                            reserved = bytes[offset];
                            offset += 1;
                            if (trade.Open < 0 && trade.High < 0 && trade.Low < 0 && trade.Close < 0)
                                continue;
                        }
                        else
                        {
                            trade = OhlcRow.Empty;
                            bid = RowDecode(bytes, precision, ref offset);
                            ask = RowDecode(bytes, precision, ref offset);
                            // Bid-and-ask bars store only a tick count, so volume is 0.
                            volume = 0;
                            tickcount = BitConverter.ToInt64(bytes, offset);
                            offset += 8;
                            openinterest = BitConverter.ToInt32(bytes, offset);
                            offset += 4;
                            reserved = bytes[offset];
                            offset += 1;
                            // The record is dropped only when every bid and ask price is negative;
                            // its bytes are consumed either way.
                            if (bid.Open < 0 && bid.High < 0 && bid.Low < 0 && bid.Close < 0
                                && ask.Open < 0 && ask.High < 0 && ask.Low < 0 && ask.Close < 0)
                                continue;
                        }

                        if (nowtime > DateTime.MaxValue.Ticks)
                            return l_ret;

                        HistoryRecord record = new HistoryRecord(bid, ask, trade, new DateTime(nowtime), volume, tickcount, openinterest);
                        record.ContractType = reserved;

                        l_ret.Add(record);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return l_ret;
        }

        /// <summary>
        /// Writes the 20-byte section that TextDecode reads, with the size as a double so 12.9 is
        /// stored as 12.9. A null or empty mpid or exchange only advances 4 bytes, leaving the
        /// buffer's existing bytes; Decode reads them as empty only if the first of those bytes is
        /// 0.
        /// </summary>
        private void TextEncode(TickQuote row, byte[] bytes, ref int offset, HistoryCatalog info)
        {
            double Div = TDivs[info.Offset];
            ByteCodec.WriteInt32(bytes, ref offset, (int)Math.Round(row.Price * Div));
            ByteCodec.WriteDouble(bytes, ref offset, row.Size);
            if (!string.IsNullOrEmpty(row.Mpid))
            {
                ByteCodec.WriteFixedString(bytes, ref offset, row.Mpid, MpidLength);
            }
            else
            {
                offset += 4;
            }

            if (!string.IsNullOrEmpty(row.Exchange))
            {
                ByteCodec.WriteFixedString(bytes, ref offset, row.Exchange, ExchangeLength);
            }
            else
            {
                offset += 4;
            }
        }

        /// <summary>
        /// Scales by 10^info.Offset and rounds to Int32. At precision 2, 101.234 is written as
        /// 10123 and reads back as 101.23. The scaled value must fit in Int32.
        /// </summary>
        private void RowEncode(OhlcRow row, byte[] bytes, ref int offset, HistoryCatalog info)
        {
            double Div = TDivs[info.Offset];
            ByteCodec.WriteInt32(bytes, ref offset, (int)Math.Round(row.Open * Div));
            ByteCodec.WriteInt32(bytes, ref offset, (int)Math.Round(row.High * Div));
            ByteCodec.WriteInt32(bytes, ref offset, (int)Math.Round(row.Low * Div));
            ByteCodec.WriteInt32(bytes, ref offset, (int)Math.Round(row.Close * Div));
        }
        
        /// <summary>
        /// Writes the timestamp through Utils.toTicks, then the shape chosen by info.Width and
        /// info.Version. Version 1 gives the trade-only shapes that Decode reads when the layout
        /// flag is 1. offset advances by the GetRecordSize count for that period and layout.
        /// </summary>
        void IBarCodec.WriteRecord(HistoryRecord record, byte[] bytes, ref int offset, HistoryCatalog info)
        {
            ByteCodec.WriteInt64(bytes, ref offset, Utils.toTicks(record.Time.Ticks));

            if (info.Width == 0)
            {                
                if (info.Version == 1)
                {
                    // A null TradeTick would fail inside TextEncode, so version 1 tick records
                    // must carry trade data.
                    TextEncode(record.TradeTick, bytes, ref offset, info);
                    ByteCodec.WriteInt32(bytes, ref offset, record.OpenInterest);
                }
                else
                {
                    TextEncode(record.BidTick, bytes, ref offset, info);
                    TextEncode(record.AskTick, bytes, ref offset, info);
                }
                // A null ContractType is written as 1.
                bytes[offset++] = record.ContractType.GetValueOrDefault((byte)1);
            }
            else if (info.Width == 1440)
            {
                if (info.Version == 1)
                {
                    RowEncode(record.TradeRow, bytes, ref offset, info);
                    // The order Ticks, AskTicks, TradeTicks matches the slots that TicksDecode
                    // fills in ticks[0] to ticks[2].
                    ByteCodec.WriteInt64(bytes, ref offset, record.Ticks);
                    ByteCodec.WriteInt64(bytes, ref offset, record.AskTicks);
                    ByteCodec.WriteInt64(bytes, ref offset, record.TradeTicks);
                    // Volumes are written as doubles, so fractional values are kept, unlike the
                    // Int64 casts of the QuoteCodecV2 layout.
                    ByteCodec.WriteDouble(bytes, ref offset, record.Volume);
                    ByteCodec.WriteDouble(bytes, ref offset, record.AskVolume);
                    ByteCodec.WriteDouble(bytes, ref offset, record.TradeVolume);
                    RowEncode(record.TradeRowTotal, bytes, ref offset, info);
                }
                else
                {
                    RowEncode(record.BidRow, bytes, ref offset, info);
                    RowEncode(record.BidRowTotal, bytes, ref offset, info);
                    RowEncode(record.AskRow, bytes, ref offset, info);
                    RowEncode(record.AskRowTotal, bytes, ref offset, info);
                    ByteCodec.WriteInt64(bytes, ref offset, record.Ticks);
                    ByteCodec.WriteInt64(bytes, ref offset, record.AskTicks);
                    ByteCodec.WriteInt64(bytes, ref offset, record.TradeTicks);
                }
                // Open interest ends both 1440 shapes, and neither has a contract byte.
                ByteCodec.WriteInt32(bytes, ref offset, record.OpenInterest);
            }
            else
            {
                if (info.Version == 1)
                {
                    RowEncode(record.TradeRow, bytes, ref offset, info);
                    ByteCodec.WriteDouble(bytes, ref offset, record.Volume);
                }
                else
                {
                    RowEncode(record.BidRow, bytes, ref offset, info);
                    RowEncode(record.AskRow, bytes, ref offset, info);
                }
                // Tick count, open interest and contract byte follow both bar shapes in the order
                // Decode reads them.
                ByteCodec.WriteInt64(bytes, ref offset, record.Ticks);
                ByteCodec.WriteInt32(bytes, ref offset, record.OpenInterest);
                bytes[offset++] = record.ContractType.GetValueOrDefault((byte)1);
            }
        }
    }
}
