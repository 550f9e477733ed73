/*
 * Converts history records to and from a packed byte layout: a header whose byte 21 flags trade
 * data and byte 22 gives the price precision, followed by fixed-size records that each start with
 * a 64-bit DateTime tick count. Decode walks the buffer record by record, choosing one of four
 * layouts from the period (zero means ticks) and the trade flag. WriteRecord emits the same
 * layouts, choosing by info.Width and info.Version. Prices are stored as 32-bit integers scaled by
 * PriceScales[precision], so both directions must agree on the precision.
 */
using App.MarketHistory;
using Charting;
using Charting3;
using System;
using System.Collections.Generic;

namespace App.Quotes.Serialization
{
	internal class BinaryHistoryCodec : IBarCodec
	{
		internal const int RecordMarker = (114);
		protected const int LongSize = (8);
		protected const int IntSize = (4);
		protected const int TimestampSize = (8);
		protected const int PriceRecordSize = (8);
		protected const int VolumeSize = (4);
		protected const int FlagSize = (1);
		protected const int OffsetSize = (4);

		/// <summary>
		/// Sizes include the 8-byte timestamp and follow the fields Decode reads: tick trade
		/// 8+4+8+1+4+4 = 29, tick quote 8+4+4+8+4 = 28, bar trade 8+16+1+8+8+4 = 45, bar quote
		/// 8+32+8+8+4 = 60. Readers use this to skip whole records, so any layout change must be
		/// mirrored here or later reads misalign.
		/// </summary>
		int IBarCodec.GetRecordSize(int period, int isTrade)
		{
			if (period == (0)) {
				if (isTrade != (0)) {
					return (29);
				} else {
					return (28);
				}
			} else {
				if (isTrade != (0)) {
					return (45);
				} else {
					return (60);
				}
			}
		}

		/// <summary>
		/// Indexed by the precision byte, so precision must be 0 to 9; a stored integer is divided
		/// by its entry, e.g. 123456 at precision 5 reads as 1.23456.
		/// </summary>
		protected static double[] PriceScales = new double[10] { 1d, 10d, 100d, 1000d, 10000d, 100000d, 1000000d, 10000000d, 100000000d, 1000000000d };

		/// <summary>
		/// Reads four consecutive scaled 32-bit prices in open, high, low, close order and advances
		/// offset by 16 bytes to the next field.
		/// </summary>
		protected static OhlcRow ReadQuadPrice(byte[] bytes, int precision, ref int offset)
		{
			double arb = PriceScales[precision];
			double open = System.BitConverter.ToInt32(bytes, offset) / arb;
			offset = (offset + (IntSize));
			double high = System.BitConverter.ToInt32(bytes, offset) / arb;
			offset = (offset + (IntSize));
			double low = System.BitConverter.ToInt32(bytes, offset) / arb;
			offset = (offset + (IntSize));
			double close = System.BitConverter.ToInt32(bytes, offset) / arb;
			offset = (offset + (IntSize));
			return (new OhlcRow(open, high, low, close));
		}

		List<HistoryRecord> IBarCodec.Decode(byte[] bytes, int period, int serveroffset)
		{
			var list = new List<HistoryRecord>();
			try {
				// The trade flag and precision are read from bytes 21 and 22, and records start at
				// byte 23.
				int startPos = (21);

				bool isTrade = (bytes[startPos++] == (1));
				int precision = bytes[startPos++];
				double arb = PriceScales[precision];

				for (int i = startPos; i < bytes.Length; ) {
					long ticks = BitConverter.ToInt64(bytes, i);
					i = (i + (TimestampSize));
					// Records whose timestamp falls outside the accepted tick range are skipped
					// by advancing past their payload, so the next read starts at the next
					// record.
					if (ticks < 624511296000000000L || ticks > 662380416000000000L) {
						i = (i + ((IBarCodec)this).GetRecordSize(period, isTrade ? (1) : (0)) - (TimestampSize));
						continue;
					}

					if (period == (0)) {
						TickQuote bid = null;
						TickQuote ask = null;
						TickQuote trade = null;
						int openInterest;
						if (isTrade) {
							bid = TickQuote.Empty;
							ask = TickQuote.Empty;
							double price = System.BitConverter.ToInt32(bytes, i) / arb;
							i = (i + (IntSize));
							double size = System.BitConverter.ToInt64(bytes, i);
							i = (i + (TimestampSize));
							trade = new TickQuote(price, size, "", "");
							byte direction = bytes[i++];
							trade.Status = direction;
							int sourceId = (System.BitConverter.ToInt32(bytes, i));
							i = (i + (IntSize));
							// A negative source id is the writer's marker for no broker, so Broker
							// stays unset.
							if (sourceId >= (0)) {
								trade.Broker = new PackedFieldId(sourceId);
							}
							openInterest = (System.BitConverter.ToInt32(bytes, i));
							i = (i + (IntSize));
							// The record is dropped only after all its fields are read, so i
							// already points at the next record.
							if (price < (0)) continue;
						} else {
							trade = TickQuote.Empty;
							double bidPrice = System.BitConverter.ToInt32(bytes, i) / arb;
							i = (i + (IntSize));
							double askPrice = System.BitConverter.ToInt32(bytes, i) / arb;
							i = (i + (IntSize));
							double size = System.BitConverter.ToInt64(bytes, i);
							i = (i + (TimestampSize));
							bid = new TickQuote(bidPrice, size, "", "");
							ask = new TickQuote(askPrice, size, "", "");
							openInterest = (System.BitConverter.ToInt32(bytes, i));
							i = (i + (IntSize));
							// A quote record is dropped only when both sides are negative.
							if (bidPrice < (0) && askPrice < (0)) continue;
						}

						HistoryRecord rec = new HistoryRecord(bid, ask, trade, new DateTime(ticks), openInterest);
						list.Add(rec);
					} else {
						OhlcRow bid = null;
						OhlcRow ask = null;
						OhlcRow trade = null;
						long realVolume;
						double realValue;
						int ticks2;
						if (isTrade) {
							bid = OhlcRow.Empty;
							ask = OhlcRow.Empty;
							trade = ReadQuadPrice(bytes, precision, ref i);
							byte direction = bytes[i++];
							// After the prices come two 64-bit values and one 32-bit value;
							// WriteRecord fills them from record.Ticks, record.Volume and
							// record.OpenInterest in that order.
							realVolume = (System.BitConverter.ToInt64(bytes, i));
							i = (i + (TimestampSize));
							realValue = System.BitConverter.ToInt64(bytes, i);
							i = (i + (TimestampSize));
							ticks2 = (System.BitConverter.ToInt32(bytes, i));
							i = (i + (IntSize));

							// A bar is dropped only when all four trade prices are negative.
							if (trade.Open < (0) && trade.High < (0) && trade.Low < (0) && trade.Close < (0)) continue;
						} else {
							trade = OhlcRow.Empty;
							bid = ReadQuadPrice(bytes, precision, ref i);
							ask = ReadQuadPrice(bytes, precision, ref i);
							realVolume = (System.BitConverter.ToInt64(bytes, i));
							i = (i + (TimestampSize));
							realValue = System.BitConverter.ToInt64(bytes, i);
							i = (i + (TimestampSize));
							ticks2 = (System.BitConverter.ToInt32(bytes, i));
							i = (i + (IntSize));

							if (bid.Open < (0) && bid.High < (0) && bid.Low < (0) && bid.Close < (0) && (ask.Open < (0) && ask.High < (0) && ask.Low < (0) && ask.Close < (0))) continue;
						}

						HistoryRecord rec = new HistoryRecord(bid, ask, trade, new DateTime(ticks), realValue, realVolume, ticks2);
						list.Add(rec);
					}
				}
			} catch (Exception) {
				throw;
			}
			return list;
		}

		private void WriteRow(TickQuote row, byte[] bytes, ref int offset, HistoryCatalog info)
		{
			double arb = PriceScales[info.Offset];

			// Prices are rounded to the nearest scaled integer, so digits beyond the precision are
			// lost and the scaled value must fit in an Int32.
			ByteCodec.WriteInt32(bytes, ref offset, (int)(Math.Round(row.Price * arb)));
			ByteCodec.WriteInt64(bytes, ref offset, (long)row.Size);
		}
		private void WriteRow(OhlcRow row, byte[] bytes, ref int offset, HistoryCatalog info)
		{
			double arb = PriceScales[info.Offset];
			ByteCodec.WriteInt32(bytes, ref offset, (int)(Math.Round(row.Open * arb)));
			ByteCodec.WriteInt32(bytes, ref offset, (int)(Math.Round(row.High * arb)));
			ByteCodec.WriteInt32(bytes, ref offset, (int)(Math.Round(row.Low * arb)));
			ByteCodec.WriteInt32(bytes, ref offset, (int)(Math.Round(row.Close * arb)));
		}

		/// <summary>
		/// Writes the timestamp and then one of the four layouts Decode reads: Width zero selects
		/// the tick layout and Version 1 the trade variant. The caller must leave GetRecordSize
		/// bytes free at offset.
		/// </summary>
		void IBarCodec.WriteRecord(HistoryRecord record, byte[] bytes, ref int offset, HistoryCatalog info)
		{
			double arb = PriceScales[info.Offset];
			ByteCodec.WriteInt64(bytes, ref offset, record.Time.Ticks);
			if (info.Width == (0)) {
				if (info.Version == (1)) {
					ByteCodec.WriteInt32(bytes, ref offset, (int)(Math.Round(record.TradeTick.Price * arb)));
					ByteCodec.WriteInt64(bytes, ref offset, (long)record.TradeTick.Size);
					bytes[offset++] = record.TradeTick.Status;
					if (record.TradeTick.Broker.HasValue) {
						ByteCodec.WriteInt32(bytes, ref offset, record.TradeTick.Broker.Value.GetSourceId());
					} else {
						// -1 marks a missing broker; Decode leaves Broker unset for any negative
						// id.
						ByteCodec.WriteInt32(bytes, ref offset, -1);
					}
					ByteCodec.WriteInt32(bytes, ref offset, record.OpenInterest);
				} else {
					ByteCodec.WriteInt32(bytes, ref offset, (int)(Math.Round(record.BidTick.Price * arb)));
					ByteCodec.WriteInt32(bytes, ref offset, (int)(Math.Round(record.AskTick.Price * arb)));
					// The quote layout stores a single size, taken from the bid, and Decode
					// assigns it to both sides.
					ByteCodec.WriteInt64(bytes, ref offset, (long)record.BidTick.Size);
					ByteCodec.WriteInt32(bytes, ref offset, record.OpenInterest);
				}
			} else {
				if (info.Version == (1)) {
					WriteRow(record.TradeRow, bytes, ref offset, info);
					bytes[offset++] = record.TradeTick.Status;
				} else {
					WriteRow(record.BidRow, bytes, ref offset, info);
					WriteRow(record.AskRow, bytes, ref offset, info);
				}
				ByteCodec.WriteInt64(bytes, ref offset, record.Ticks);
				ByteCodec.WriteInt64(bytes, ref offset, (long)record.Volume);
				ByteCodec.WriteInt32(bytes, ref offset, record.OpenInterest);
			}
		}
	}
}
