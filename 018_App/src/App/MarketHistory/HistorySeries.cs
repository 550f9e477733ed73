/*
 * Collects one history file's records in memory together with pending changes, and turns them into
 * the file's byte layout. Normalize merges the changes into Records: it drops duplicate times and
 * adds or updates a record for each entry in Bars. It then removes records listed in Removals or
 * falling inside DeletedRange, re-sorts if needed and updates the catalog's time bounds. Serialize
 * writes the 23-byte header followed by each record, using the codec chosen by the catalog's
 * Depth. The Fill methods copy prices from a bar interval or a chart host into a record, according
 * to period and history type.
 */
using System;
using System.Collections.Generic;
using Charting;
using Charting3;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;

namespace App.MarketHistory {
    public class HistorySeries : IDisposable {
        public DeletedRange DeletedRange;
        /// <summary>
        /// In the Fill methods, type 1 fills the bid side, 1000 the ask side and 4 the trade side.
        /// </summary>
        private int historyType;
        private int period;
        public string Label;
        public HistoryCatalog Header;
        public List<HistoryRecord> Records;
        public List<BaseInterval> Bars;
        public List<BaseInterval> Removals;
        public string Comment;
        public byte[] Payload;

        public HistorySeries(int historyType, int Period) {
            this.historyType = historyType;
            period = Period;
            Records = new List<HistoryRecord>();
            Bars = new List<BaseInterval>();
            Removals = new List<BaseInterval>();
            Payload = new byte[0];
        }

        /// <summary>
        /// Bar Prices are ordered open, close, high, low at indexes 0 to 3. With period 0, type 4
        /// sets the trade tick, and every other type sets the bid from Prices[0] and the ask from
        /// Prices[1]. For bars, bid and ask store the bar volume as a truncated Ticks count while
        /// trade stores it as Volume. Other types change no row.
        /// </summary>
        public void FillRecordFromBar(HistoryRecord rec, BaseInterval bi, int itemType) {
            if (period == 0) {
                if (itemType == 4) {
                    rec.TradeTick.Price = bi.Prices[0];
                    rec.TradeTick.Size = bi.Volume;
                    return;
                }
                rec.BidTick.Price = bi.Prices[0];
                rec.BidTick.Size = bi.Volume;
                rec.AskTick.Price = bi.Prices[1];
                rec.AskTick.Size = bi.AskVolume;
            } else {
                if (itemType == 1) {
                    rec.BidRow.Open = bi.Prices[0];
                    rec.BidRow.High = bi.Prices[2];
                    rec.BidRow.Low = bi.Prices[3];
                    rec.BidRow.Close = bi.Prices[1];
                    rec.Ticks = (long)bi.Volume;
                } else {
                    if (itemType == 1000) {
                        rec.AskRow.Open = bi.Prices[0];
                        rec.AskRow.High = bi.Prices[2];
                        rec.AskRow.Low = bi.Prices[3];
                        rec.AskRow.Close = bi.Prices[1];
                        rec.Ticks = (long)bi.Volume;
                    } else {
                        if (itemType == 4) {
                            rec.TradeRow.Open = bi.Prices[0];
                            rec.TradeRow.High = bi.Prices[2];
                            rec.TradeRow.Low = bi.Prices[3];
                            rec.TradeRow.Close = bi.Prices[1];
                            rec.Volume = bi.Volume;
                        }
                    }
                }
                // Daily bars (period 1440) copy each row into its total, whichever side was
                // filled, but only when a catalog is attached. Clone needs all three rows to
                // exist, which the bar constructor of HistoryRecord provides.
                if (Header != null && period == 1440) {
                    rec.BidRowTotal = (OhlcRow)rec.BidRow.Clone();
                    rec.AskRowTotal = (OhlcRow)rec.AskRow.Clone();
                    rec.TradeRowTotal = (OhlcRow)rec.TradeRow.Clone();
                }
            }
        }

        /// <summary>
        /// Unlike FillRecordFromBar, this method picks ticks or bars from the host's own Period and
        /// the side from the series field. For ticks, the bid and ask prices come from the Open and
        /// Close price slots.
        /// </summary>
        public void FillRecordFromCashItem(HistoryRecord rec, ChartHost cashItem, int index) {
            if (cashItem.Period == 0) {
                if (historyType == 4) {
                    rec.TradeTick.Price = cashItem[index, PriceType.Open];
                    rec.TradeTick.Size = cashItem.GetVolume(index);
                } else {
                    rec.BidTick.Price = cashItem[index, PriceType.Open];
                    rec.BidTick.Size = cashItem.GetVolume(index);
                    rec.AskTick.Price = cashItem[index, PriceType.Close];
                    rec.AskTick.Size = cashItem.GetVolumeAsk(index);
                }
            } else {
                if (historyType == 1) {
                    rec.BidRow.Open = cashItem[index, PriceType.Open];
                    rec.BidRow.High = cashItem[index, PriceType.High];
                    rec.BidRow.Low = cashItem[index, PriceType.Low];
                    rec.BidRow.Close = cashItem[index, PriceType.Close];
                    rec.Ticks = (long)cashItem.GetVolume(index);
                } else {
                    if (historyType == 1000) {
                        rec.AskRow.Open = cashItem[index, PriceType.Open];
                        rec.AskRow.High = cashItem[index, PriceType.High];
                        rec.AskRow.Low = cashItem[index, PriceType.Low];
                        rec.AskRow.Close = cashItem[index, PriceType.Close];
                        rec.Ticks = (long)cashItem.GetVolume(index);
                    } else {
                        if (historyType == 4) {
                            rec.TradeRow.Open = cashItem[index, PriceType.Open];
                            rec.TradeRow.High = cashItem[index, PriceType.High];
                            rec.TradeRow.Low = cashItem[index, PriceType.Low];
                            rec.TradeRow.Close = cashItem[index, PriceType.Close];
                            rec.Volume = cashItem.GetVolume(index);
                        }
                    }
                }
            }
        }

        public void Normalize() {
            // Maps each time to the first record kept for it, and the later steps look records up
            // here.
            Dictionary<DateTime, HistoryRecord> dictionary = new Dictionary<DateTime, HistoryRecord>();

            for (int i = 0; i < Records.Count; i++)
            {
                DateTime time = Records[i].Time;
                if (dictionary.ContainsKey(time)) {
                    // A later record with an already seen time is dropped. The i-- makes the loop
                    // revisit the slot the next record has just moved into.
                    Records.RemoveAt(i--);
                } else {
                    dictionary[time] = Records[i];
                }
            }

            // Records are re-sorted only when a new record was appended.
            bool flag = false;

            foreach (BaseInterval bi in Bars) {
                DateTime dt = new DateTime(bi.LeftTicks);
                HistoryRecord rec2;
                if (dictionary.ContainsKey(dt)) {
                    rec2 = dictionary[dt];
                } else {
                    // A bar with no matching record gets a fresh one whose shape, ticks or rows,
                    // follows the series period.
                    rec2 = new HistoryRecord(dt, period == 0);
                    dictionary[dt] = rec2;
                    Records.Add(rec2);
                    flag = true;
                }
                FillRecordFromBar(rec2, bi, historyType);
            }

            // Removed records stay in the dictionary. If the deleted-range pass meets them again,
            // List.Remove simply returns false.
            foreach (BaseInterval bi2 in Removals) {
                DateTime dt2 = new DateTime(bi2.LeftTicks);
                if (dictionary.ContainsKey(dt2)) {
                    HistoryRecord rec3 = dictionary[dt2];
                    Records.Remove(rec3);
                }
            }
            // This is the same test as DeletedRange.HasRange. The interval is half-open, so a
            // record exactly at End is kept.
            if (DeletedRange != null && DeletedRange.StartTicks != -9223372036854775808L && DeletedRange.EndTicks != 9223372036854775807L) {
                DateTime start = DeletedRange.Start;
                DateTime end = DeletedRange.End;
                foreach (DateTime dateTime in dictionary.Keys) {
                    if (start <= dateTime && dateTime < end) {
                        HistoryRecord rec4 = dictionary[dateTime];
                        Records.Remove(rec4);
                    }
                }
            }
            if (flag) {
                Records.Sort();
            }
            // Records[0] goes into LastWrite and the last record into FirstTime. After an
            // ascending sort these are the earliest and latest times, the same order CreateHeader
            // takes from Bars. Header must be set whenever Records is not empty.
            if (Records.Count > 0) {
                Header.LastWrite = Records[0].Time;
                Header.FirstTime = Records[Records.Count - 1].Time;
            }
        }

        /// <summary>
        /// Times before noon belong to their own calendar day. From 12:00 on they roll forward, so
        /// 13:30 maps to midnight of the following day.
        /// </summary>
        internal static DateTime GetTradingDay(DateTime dt) {
            if (dt.Hour < 12) {
                return dt.Date;
            }
            return dt.AddDays(1.0).Date;
        }

        /// <summary>
        /// Requires at least one bar, since LastWrite and FirstTime come from the first and last
        /// bar. Depth is always the latest format version, and Version is 1 only for trade history
        /// (type 4).
        /// </summary>
        public HistoryCatalog CreateHeader(string directory) {
            return new HistoryCatalog(directory) {
                Depth = HistoryFormatFactory.LatestVersion,
                LastWrite = new DateTime(Bars[0].LeftTicks),
                FirstTime = new DateTime(Bars[Bars.Count - 1].LeftTicks),
                Width = period,
                Version = ((historyType == 4) ? 1 : 0),
                Offset = 6
            };
        }

        public override string ToString() {
            if (Header == null) {
                return base.ToString();
            }

            return Header.LastWrite.ToString() + "  " + Header.FirstTime.ToString();
        }

        /// <summary>
        /// This matches Serialize: a 4-byte version, two 8-byte times and three single bytes, 4 + 8
        /// + 8 + 3 = 23.
        /// </summary>
        public static int HeaderSize() {
            return 23;
        }

        public byte[] Serialize() {
            // The buffer size is fixed up front: the header plus the record count times the
            // per-record size for the catalog's format.
            byte[] array = new byte[HeaderSize() + Records.Count * HistoryRecord.GetRecordSize(Header.Depth, Header.Width, Header.Version)];
            int num = 0;

            ByteCodec.WriteInt32(array, ref num, Header.Depth);
            ByteCodec.WriteInt64(array, ref num, Utils.toTicks(Header.LastWrite.Ticks));
            ByteCodec.WriteInt64(array, ref num, Utils.toTicks(Header.FirstTime.Ticks));

            // The period is stored as its PeriodHelper index, cast to one byte.
            array[num++] = (byte)PeriodHelper.GetPeriodIndex(Header.Width);
            array[num++] = (byte)Header.Version;
            array[num++] = (byte)Header.Offset;

            // The codec is chosen from the version just written at the start of the buffer, so it
            // follows Depth. An unknown Depth gives null, and writing the first record then
            // throws.
            IBarCodec codec = HistoryFormatFactory.GetFormat(array);

            for (int i = 0; i < Records.Count; i++) {
                codec.WriteRecord(Records[i], array, ref num, Header);
            }

            return array;
        }

        /// <summary>
        /// Series are ordered by the catalog's LastWrite. A missing first header, a missing second
        /// series or a missing second header compares as equal rather than throwing.
        /// </summary>
        public static int CompareByStart(HistorySeries first, HistorySeries second) {
            if (first.Header == null || second == null || second.Header == null) {
                return 0;
            }
            return first.Header.LastWrite.CompareTo(second.Header.LastWrite);
        }

        /// <summary>
        /// Only the three lists are emptied; Payload and Header stay as they are.
        /// </summary>
        public void Dispose() {
            if (Records != null) {
                Records.Clear();
            }
            if (Bars != null) {
                Bars.Clear();
            }
            if (Removals != null) {
                Removals.Clear();
            }
        }
    }
}
