/*
 * Converts history records to and from a fixed-width binary layout, with prices stored as Int32
 * values scaled by a power of ten and sizes, volumes and tick counts stored as doubles. Decode
 * reads a layout flag and a precision index from the buffer header. It then walks records of one
 * length to the end of the buffer, reading either a single trade section or a bid section followed
 * by an ask section. WriteRecord emits the same sections one record at a time, and GetRecordSize
 * gives the matching byte counts.
 */
using System;
using System.Collections.Generic;
using App.MarketHistory;
using Charting;
using Charting3;
using com.TalnoNor.Trading.util;


namespace App.Quotes.Serialization
{    
    public class QuoteCodecV1  : IBarCodec
    {
        internal const int DefaultPrecision = 100;

        /// <summary>
        /// A record is an 8-byte timestamp plus one section when isTrade is 1 and two sections when
        /// it is 0. A tick section is 12 bytes and a bar section 24, so a tick record is 20 or 32
        /// bytes and a bar record 32 or 56.
        /// </summary>
        int IBarCodec.GetRecordSize(int period,int isTrade)
        {
            if (0 == period)
            {                
                return 8 + 12 * (2 - isTrade);
            }
            else
            {
                return 8 + 24 * (2 - isTrade);
            }
        }

        /// <summary>
        /// Reads one 24-byte bar section: four Int32 prices divided by 10 to the power precision,
        /// then a raw double into rec[4]. With precision 2, a stored 12345 becomes 123.45.
        /// precision must be 0 to 9 to index TDivs, rec needs at least five slots, and offset ends
        /// just past the section.
        /// </summary>
        public static void ReadPriceRecord(byte[] bytes, int precision, ref int offset, double[] rec)
        {
            double Div = TDivs[precision];
            rec[0] = BitConverter.ToInt32(bytes, offset) * 1.0 / Div;
            offset += 4;
            rec[1] = BitConverter.ToInt32(bytes, offset) * 1.0 / Div;
            offset += 4;
            rec[2] = BitConverter.ToInt32(bytes, offset) * 1.0 / Div;
            offset += 4;
            rec[3] = BitConverter.ToInt32(bytes, offset) * 1.0 / Div;
            offset += 4;
            rec[4] = BitConverter.ToDouble(bytes, offset);
            offset += 8;            
        }

        /// <summary>
        /// Reads one 12-byte tick section: a scaled Int32 price into rec[0] and a raw double size
        /// into rec[1]. rec[2] onward is left untouched.
        /// </summary>
        public static void ReadShortRecord(byte[] bytes, int precision, ref int offset, double[] rec)
        {
            double Div = TDivs[precision];
            rec[0] = BitConverter.ToInt32(bytes, offset) * 1.0 / Div;
            offset += 4;
            rec[1] = BitConverter.ToDouble(bytes, offset);
            offset += 8;
        }

        List<HistoryRecord> IBarCodec.Decode(Byte[] bytes, int period, int serveroffset)
        {
            List<HistoryRecord> l_ret = new List<HistoryRecord>();
            try
            {
                int b = 21;//起始偏移21个字节
                // Byte 21 fixes the layout for the whole buffer: 1 means each record holds one
                // trade section, and any other value means a bid section followed by an ask
                // section. Byte 22 is the precision index used for every price.
                bool ismatch = bytes[b++] == 1;
                int pd = bytes[b++];
                // This one scratch array receives every section read, so each decoded row is built
                // from it before the next read overwrites it.
                double[] oprice = new double[6];
                int offset = b;
                // The buffer is expected to end on a record boundary. A shorter tail makes a
                // BitConverter read throw, and the exception reaches the caller without the
                // records decoded so far.
                while (offset < bytes.Length)
                {
                    long nowtime = BitConverter.ToInt64(bytes, offset);
                    offset += 8;
                    // The stored value is passed through Utils.tomilliseconds, and the result is
                    // used as DateTime ticks both for the range check and for new
                    // DateTime(nowtime).
                    nowtime = Utils.tomilliseconds(nowtime);

                    // A record with a timestamp outside 1980 to 2100 is skipped together with its
                    // payload, so the next read starts at the next record.
                    if (nowtime < new DateTime(1980, 1, 1).Ticks || nowtime > new DateTime(2100, 1, 1).Ticks)
                    {
                        // For a bar buffer in the two-section layout this skips 24 × 2 = 48 bytes,
                        // which is GetRecordSize's 56 minus the 8 timestamp bytes already read.
                        offset += (period == 0 ? 12 : 24) * (ismatch ? 1 : 2);
                        continue;
                    }

                    if (period != 0)
                    {
                        OhlcRow oohlc = null;
                        OhlcRow cohlc = null;
                        OhlcRow ohlc = null;
                        long curvol = 0;
                        long curticks = 0;
                        if (ismatch == false)
                        {
                            // The first bar section is the bid row, and its trailing double
                            // becomes the record's tick count.
                            ReadPriceRecord(bytes, pd, ref offset, oprice);
                            oohlc = new OhlcRow(oprice[0], oprice[1], oprice[2], oprice[3]);
                            curticks = (long)oprice[4];

                            // The second section is the ask row. Its trailing double is not kept,
                            // and nothing is lost because WriteRecord writes the same record.Ticks
                            // after both rows.
                            ReadPriceRecord(bytes, pd, ref offset, oprice);
                            cohlc = new OhlcRow(oprice[0], oprice[1], oprice[2], oprice[3]);
                            // A record is dropped only when all eight bid and ask prices are
                            // negative. Its bytes are already consumed, so the next pass starts at
                            // the next record.
                            if (oohlc.Open < 0 && oohlc.High < 0 && oohlc.Low < 0 && oohlc.Close < 0 && cohlc.Open < 0 && cohlc.High < 0 && cohlc.Low < 0 && cohlc.Close < 0)
                                continue;
                            ohlc = OhlcRow.Empty;
                        }
                        else
                        {
                            oohlc = OhlcRow.Empty;
                            cohlc = OhlcRow.Empty;
                            ReadPriceRecord(bytes, pd, ref offset, oprice);
                            ohlc = new OhlcRow(oprice[0], oprice[1], oprice[2], oprice[3]);
                            // In the trade layout the double holds the volume, which the cast
                            // truncates toward zero; no tick count is stored.
                            curvol = (long)oprice[4];
                            curticks = 0;
                            if (ohlc.Open < 0 && ohlc.High < 0 && ohlc.Low < 0 && ohlc.Close < 0)
                                continue;
                        }

                        if (nowtime > DateTime.MaxValue.Ticks)
                            return l_ret;

                        HistoryRecord record = new HistoryRecord(oohlc, cohlc, ohlc, new DateTime(nowtime), curvol, curticks, 0);

                        // This layout stores no separate totals, so the total rows are set to the
                        // same rows just decoded.
                        record.BidRowTotal = oohlc;
                        record.AskRowTotal = cohlc;
                        record.TradeRowTotal = ohlc;

                        l_ret.Add(record);
                    }
                    else
                    {
                        TickQuote bidquote = null;
                        TickQuote askquote = null;
                        TickQuote tradequote = null;
                        if (ismatch == false)
                        {
                            ReadShortRecord(bytes, pd, ref offset, oprice);
                            // Sizes are cast to long, so any fraction stored in the double is
                            // dropped.
                            bidquote = new TickQuote(oprice[0], (long)oprice[1]);
                            ReadShortRecord(bytes, pd, ref offset, oprice);
                            askquote = new TickQuote(oprice[0], (long)oprice[1]);
                            // A tick is dropped only when both the bid and the ask price are
                            // negative.
                            if (bidquote.Price < 0 && askquote.Price < 0)
                                continue;
                            tradequote = TickQuote.Empty;
                        }
                        else
                        {
                            bidquote = TickQuote.Empty;
                            askquote = TickQuote.Empty;
                            ReadShortRecord(bytes, pd, ref offset, oprice);
                            tradequote = new TickQuote(oprice[0], (long)oprice[1]);
                            if (tradequote.Price < 0)
                                continue;
                        }
                        HistoryRecord record = new HistoryRecord(bidquote, askquote, tradequote, new DateTime(nowtime), 0);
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
        /// Writes four prices as Int32 values scaled by 10 to the power info.Offset and rounded. At
        /// precision 2, 123.45 is written as 12345. info.Offset must equal the precision byte
        /// Decode reads, and the scaled value must fit in Int32; at precision 4 that keeps prices
        /// within about ±214748.
        /// </summary>
        void PriceEncode(OhlcRow row, byte[] bytes, ref int offset, HistoryCatalog info)
        {
            double Div = TDivs[info.Offset];
            ByteCodec.WriteInt32(bytes, ref offset, (int)Math.Round(row.Open * Div));
            ByteCodec.WriteInt32(bytes, ref offset, (int)Math.Round(row.High * Div));
            ByteCodec.WriteInt32(bytes, ref offset, (int)Math.Round(row.Low * Div));
            ByteCodec.WriteInt32(bytes, ref offset, (int)Math.Round(row.Close * Div));
        }

        /// <summary>
        /// Writes a 12-byte tick section: the scaled Int32 price, then the size as a double.
        /// </summary>
        void PriceEncode(TickQuote row, byte[] bytes, ref int offset, HistoryCatalog info)
        {
            double Div = TDivs[info.Offset];
            ByteCodec.WriteInt32(bytes, ref offset, (int)Math.Round(row.Price * Div));
            ByteCodec.WriteDouble(bytes, ref offset, row.Size);
        }

        /// <summary>
        /// The section kind is chosen by whether TradeTick or BidTick is null, not by a period.
        /// Since Decode assumes one record length per buffer, all records written to one buffer
        /// must be of the same kind. Version 1 produces the single-section layout that Decode reads
        /// when the flag byte is 1.
        /// </summary>
        void IBarCodec.WriteRecord(HistoryRecord record, byte[] bytes, ref int offset, HistoryCatalog info)
        {
            ByteCodec.WriteInt64(bytes, ref offset, Utils.toTicks(record.Time.Ticks));
            if (info.Version == 1)
            {
                if (record.TradeTick == null)
                {
                    PriceEncode(record.TradeRow, bytes, ref offset, info);
                    ByteCodec.WriteDouble(bytes, ref offset, record.Volume);
                }
                else
                {
                    PriceEncode(record.TradeTick, bytes, ref offset, info);
                }
            }
            else
            {
                if (record.BidTick == null)
                {
                    PriceEncode(record.BidRow, bytes, ref offset, info);
                    // The same tick count follows both the bid and the ask row, so each bar
                    // section keeps its 24-byte shape.
                    ByteCodec.WriteDouble(bytes, ref offset, record.Ticks);
                    PriceEncode(record.AskRow, bytes, ref offset, info);
                    ByteCodec.WriteDouble(bytes, ref offset, record.Ticks);
                }
                else
                {
                    PriceEncode(record.BidTick, bytes, ref offset, info);
                    PriceEncode(record.AskTick, bytes, ref offset, info);
                }
            }
        }

        /// <summary>
        /// Powers of ten from 10^0 to 10^9, indexed by precision. Any index outside 0 to 9 throws
        /// IndexOutOfRangeException on both read and write.
        /// </summary>
        static private double[] TDivs = new double[] { 1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000};
    }
}
