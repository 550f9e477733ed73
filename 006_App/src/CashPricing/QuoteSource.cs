/*
 * Supplies quotes for a simulated run, either from historical candle series or randomly.
 * HistoricalQuoteSource turns each bar of a three-slot CashItemGroup into one or more pairs, each
 * holding a Quote1 bid/ask message and a Quote3 last-deal message. A background thread started by
 * DataPreparing runs CreateQuotesThread, builds each pair with CreateAbstractBarItem and writes it
 * into the ring buffer quotes at destPointer. GetNewQuote reads at sourcePointer and clears the
 * slot. The two sides coordinate only through null slots and the done flags. Reset sets a flag
 * that makes the generator thread rerun DataPreparing before its next pass. RandomQuoteSource
 * instead builds random pairs spaced 15 seconds apart.
 */
#region Using Directives

using System;
using System.Threading;
using com.TalnoNor.Trading.cash;
using LorbeVik.Cache.Instruments;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using AdditionalProperties;
using CandleStorage;
using CoreServices;
using HistoryData;
using InstrumentModels;
using SeriesConverters;
using Charting3;
using CandleSeries = Charting3.ChartHost;
using Quote = Charting.QuoteSnapshot;

#endregion Using Directives

namespace CashPricing
{
	#region Internal class HistoricalQuoteSource

	/// <summary>
	/// HistoricalQuoteSource
	/// </summary>
	internal partial class HistoricalQuoteSource : ITimeSource, ICounter
	{
		/// <summary>
		/// Every volume is clamped to this bound before use, so the later int cast of
		/// AccumultedVolume stays in range.
		/// </summary>
		private const double MaxVolume = int.MaxValue;

		/// <summary>
		/// Slot 0 feeds open and bid volume, slot 1 feeds close and ask volume, and slot 2 feeds
		/// the last deal; itemIndices holds each slot's current bar and Advance moves them on.
		/// </summary>
		private CashItemGroup cig;
		private readonly DateTime start;
		/// <summary>
		/// Kept as ticks so it compares directly with quote Ticks to stop generation and in
		/// CountQuotes.
		/// </summary>
		private readonly long end;
		/// <summary>
		/// One PriceType array per quote built within a bar; the columns in each array are averaged
		/// into a single price.
		/// </summary>
		private readonly PriceType[][] prices;
		private int barQuotePointer;
		private readonly InstrumentDescription m_data;
		private readonly string TradableId;
		private readonly string SourceName;
		private readonly double crossRate;
		private readonly double pointSize;
		private readonly long timezonediff;
		/// <summary>
		/// Per-bar volume splits for slot 0 (v1), slot 1 (v0) and slot 2 (v2); CorrectVolume fills
		/// them when index 0 of a bar is built, and later indices of the same bar read them.
		/// </summary>
		private double[] v1;
		private double[] v0;
		private double[] v2;
		private int spinsCountReading;
		private Thread threadGeneratingQuotes;
		/// <summary>
		/// Bar index at which generation stops; DataPreparing sets it to the current series Count.
		/// </summary>
		private int emptyOffset;
		/// <summary>
		/// Tells GetNewQuote that nothing more will arrive; generationDone only makes the generator
		/// thread idle.
		/// </summary>
		private bool quotesGenerationDone;
		private int quotesPerBar;
		private int currentOffset;
		private int offsetEnd;
		private Quote1Message firstQuoteMessage;
		private Quote1Message lastQuoteMessage;
		private bool generationDone;
		private int spinsCountGeneration;
		private int destPointer;
		private int sourcePointer;
		/// <summary>
		/// Set by Reset and consumed on the generator thread, so the rewind in DataPreparing runs
		/// there and not on the caller's thread.
		/// </summary>
		private bool needReset2;
		private static readonly PriceType[] OnePrices = new[] { PriceType.Open };
		#region Quote generation

		/// <summary>
		/// Clamps volume to the range 1..MaxVolume and returns it unchanged when a bar yields one
		/// quote. Otherwise it splits the volume across the bar's quotes: entry 0 gets 1, and each
		/// later entry gets the remainder divided by the count still left, so the parts sum to the
		/// clamped volume. It then returns 1 for index 0. Example: volume 10 with 4 quotes gives 1,
		/// round(9/3)=3, round(6/2)=3, 3. volumeCache must hold at least quotesPerBar entries,
		/// which DataPreparing ensures.
		/// </summary>
		private double CorrectVolume(double volume, ref double[] volumeCache)
		{
			if (volume > MaxVolume)
				volume = MaxVolume;
			else if (volume <= 0)
				volume = 1;

			if (quotesPerBar == 1)
				return volume;

			var privCount = quotesPerBar - 1;

			volumeCache[0] = 1;
			volume -= 1;
			for (var i = 1; i < quotesPerBar; i++)
			{
				volumeCache[i] = (int)Math.Round(volume / privCount);
				volume -= volumeCache[i];
				privCount--;
			}

			return 1;
		}

		/// <summary>
		/// Builds the pair for position index within the current bar at quoteTime. Volumes for
		/// index 0 come from CorrectVolume and fill the caches; later indices read those caches, so
		/// index 0 of each bar must be built first. In this method bid and ask hold volumes, while
		/// open and close hold the prices.
		/// </summary>
		private Quote CreateAbstractBarItem(PriceType[] prices, long quoteTime, int index)
		{
			// When the group reports hasAllItems, the pair comes from the Open values of all three
			// slots, and prices, quoteTime and index are ignored.
			if (cig.hasAllItems)
				return CreateEmptyQuote();

			var close = 0.0;
			var open = 0.0;
			var lastDealPrice = 0.0;
			var lastDealVolume = 0.0;
			var ask = 0.0;
			var bid = 0.0;
			BaseInterval barInterval = null;

			var empty = false;

			// Get data
			int index1, index2, index3;
			CandleSeries list1, list2, list3;

			// Takes both prices, at columns 1 and 2, and both volumes from the current series
			// alone instead of combining slots 0 and 1.
			if (cig.readyState == 0 && cig.currentSlot != 2)
			{
				CandleSeries tmpList = cig.currentItem;
				var offset = cig.currentIndex;
				open = tmpList[offset, 1];
				close = tmpList[offset, 2];

				var vol = tmpList.GetVolume(offset);
				if (vol > MaxVolume) 
					vol = MaxVolume;
				bid = vol;

				vol = tmpList.GetVolumeAsk(offset);
				if (vol > MaxVolume) 
					vol = MaxVolume;
				ask = vol;

				barInterval = tmpList.GetInterval(offset);
			}
			else
			{
				index1 = cig.itemIndices[0];
				list1 = cig.items[0];

				// An index of -1 means the slot has no series (see SetStartOffset); an index past
				// Count means that series has run out. Either way open and bid stay 0.
				if (index1 != -1)
				{
					if (index1 < list1.Count)
					{
						open = 0;
						var tmp = prices.Length;
						for (var i = 0; i < tmp; i++)
						{
							open += list1[index1, prices[i]];
						}

						open /= prices.Length;
						bid = index == 0 ? CorrectVolume(list1.GetVolume(index1), ref v1) : v1[index];

						barInterval = list1.GetInterval(index1);
					}
				}

				index2 = cig.itemIndices[1];
				list2 = cig.items[1];

				if (index2 != -1)
				{
					if (index2 < list2.Count)
					{
						close = 0;
						var tmp = prices.Length;
						for (var i = 0; i < tmp; i++)
						{
							close += list2[index2, prices[i]];
						}

						close /= prices.Length;

						ask = index == 0 ? CorrectVolume(list2.GetVolume(index2), ref v0) : v0[index];

						barInterval = list2.GetInterval(index2);
					}
				}

				// With both sides missing, both prices later copy the last-deal price and both
				// volumes become 0.
				if (index1 == -1 && index2 == -1)
				{
					empty = true;
				}
			}

			index3 = cig.itemIndices[2];
			list3 = cig.items[2];

			// This default is kept unless a last-deal interval supplies a flag under the condition
			// below.
			var agressorFlag = (Quote3Message.AgressorFlagType)255;
			if (index3 != -1)
			{
				if (index3 < list3.Count)
				{
					lastDealPrice = 0;
					for (var i = 0; i < prices.Length; i++)
					{
						lastDealPrice += list3[index3, prices[i]];
					}

					lastDealPrice /= prices.Length;

					lastDealVolume = index == 0 ? CorrectVolume(list3.GetVolume(index3), ref v2) : v2[index];

					// The aggressor flag is read only for chart type 0 with a single price per
					// quote.
					if (list.ChartType == 0 && prices.Length == 1)
					{
						var lastInt = list3.GetInterval(index3);
						if (lastInt != null)
							agressorFlag = lastInt.AgressorFlag;
					}
				}
			}

			if (empty)
			{
				open = close = lastDealPrice;
				bid = ask = 0;
			}

			// A negative side is rebuilt one pointSize away from the other side, and its volume is
			// copied. Example: open 1.2000, close -1 and pointSize 0.0001 give close 1.2001.
			if ((close < 0) && (open != 0.0))
			{
				close = open + pointSize;
				ask = bid;
			}
			if ((open < 0) && (close != 0.0))
			{
				open = close - pointSize;
				bid = ask;
			}

			// With no last-deal price (NaN or 0), the last deal falls back to open and bid volume.
			// Otherwise, if both sides are negative, both are rebuilt from the last deal.
			if (double.IsNaN(lastDealPrice) || lastDealPrice == 0)
			{
				lastDealPrice = open;
				lastDealVolume = bid;
			}
			else if ((open < 0) && (close < 0)) // ERROR - HISTORY
			{
				open = lastDealPrice;
				bid = lastDealVolume;
				close = open + pointSize;
				ask = bid;
			}

			// The accumulated volume follows the group's current slot: bid volume for 0, ask
			// volume for 1, otherwise the last-deal volume.
			var volumeAccumulated = 0.0;
			if (cig.currentSlot == 0)
			{
				volumeAccumulated = bid;
			}
			else if (cig.currentSlot == 1)
			{
				volumeAccumulated = ask;
			}
			else
			{
				volumeAccumulated = lastDealVolume;
			}

			// The message containers come from the pool sized to the ring buffer in
			// SetQuoteBufferSize.
			var result = quoteCache.Factory();

			var quoteMsgT = result.Quote1;
			var openTicks = new DateTime(quoteTime, DateTimeKind.Utc);

			quoteMsgT.quoteAdditionalInfo.AccumultedVolume = (int)volumeAccumulated;
			// The session falls back to MAIN_CONTINUOUS1 when no interval was found; the last-deal
			// message uses the same route id and session rule.
			quoteMsgT.ApplyData(m_data, -200, 1, close, open, openTicks, ask, bid, barInterval != null ? barInterval.Session : MainTypes.MAIN_CONTINUOUS1);

			quoteMsgT.quoteAdditionalInfo.CrossPrice = crossRate;
			quoteMsgT.quoteAdditionalInfo.Day = openTicks.Day;
			quoteMsgT.quoteAdditionalInfo.Ticks = quoteTime;
			quoteMsgT.quoteAdditionalInfo.InstrumentDescription = m_data;

			var lastDealMsg = result.Quote3;

			lastDealMsg.TradableId = m_data.TradableId;
			lastDealMsg.QuoteRouteId = -200;
			lastDealMsg.cTime = openTicks;
			lastDealMsg.Price = lastDealPrice;
			lastDealMsg.Size = lastDealVolume;
			lastDealMsg.SessionFlag = barInterval != null ? barInterval.Session : MainTypes.MAIN_CONTINUOUS1;
			lastDealMsg.LType = agressorFlag;
			lastDealMsg.quoteAdditionalInfo.CrossPrice = crossRate;
			lastDealMsg.quoteAdditionalInfo.InstrumentDescription = m_data;
			lastDealMsg.quoteAdditionalInfo.Day = openTicks.Day;
			lastDealMsg.quoteAdditionalInfo.Ticks = quoteTime;

			return new Quote(quoteMsgT, lastDealMsg);
		}

		/// <summary>
		/// Builds the pair straight from the Open price and the volume at each slot's current
		/// index, with times taken from the interval start ticks. Slots 0 and 1 must agree on
		/// index, on start ticks and, when both intervals exist, on session; any mismatch throws.
		/// </summary>
		private Quote CreateEmptyQuote()
		{
			var offT = cig.itemIndices[0];
			var offTI = cig.itemIndices[1];
			var offTX = cig.itemIndices[2];

			if (offT != offTI)
				throw new Exception("QuoteSource::CreateMessageBy::Bid/Ask offset are not equal");

			var priceType = PriceType.Open;
			var bidVolume = 0.0;
			var aggregatedVolume = 0.0;
			var ask = 0.0;
			var bid = 0.0;
			var lastDealPrice = 0.0;
			var lastDealVolume = 0.0;

			var ivAsk = cig.items[0];
			var ivBid = cig.items[1];
			var ivLastDeal = cig.items[2];
			var intervalBid = ivBid.GetInterval(offTI);
			var intervalAsk = ivAsk.GetInterval(offT);
			var intervalLastDeal = ivLastDeal.GetInterval(offTX);

			var bidTimeExt = intervalBid != null ? intervalBid.LeftTicks : 0;
			var askTimeExt = intervalAsk != null ? intervalAsk.LeftTicks : 0;
			var lastDealTimeExt = intervalLastDeal != null ? intervalLastDeal.LeftTicks : 0;

			if (bidTimeExt != askTimeExt)
				throw new Exception("QuoteSource::CreateMessageBy::Bid/Ask time are not equal");

			if ((intervalBid != null) && (intervalAsk != null))
			{
				if (intervalBid.Session != intervalAsk.Session)
					throw new Exception("QuoteSource::CreateMessageBy::Bid/Ask session tipe are not equal");
			}

			bid = ivAsk[offT, priceType];
			bidVolume = ivAsk.GetVolume(offT);

			ask = ivBid[offTI, priceType];
			aggregatedVolume = ivBid.GetVolume(offTI);

			lastDealPrice = ivLastDeal[offTX, priceType];
			lastDealVolume = ivLastDeal.GetVolume(offTX);

			var volumeAccumulated = 0.0;
			if (cig.currentSlot == 0)
			{
				volumeAccumulated = bidVolume;
			}
			else if (cig.currentSlot == 1)
			{
				volumeAccumulated = aggregatedVolume;
			}
			else
			{
				volumeAccumulated = lastDealVolume;
			}

			var newDayQuote = false;
			// Send is set when a slot's current index equals the index the group saved for it.
			if (cig.itemIndices[0] == cig.savedIndices[0] ||
				cig.itemIndices[1] == cig.savedIndices[1])
				newDayQuote = true;
			var newDayLastDeal = false;
			if (cig.itemIndices[2] == cig.savedIndices[2])
				newDayLastDeal = true;

			var message_container = quoteCache.Factory();

			var quoteMsgT = message_container.Quote1;
			// Both values were checked equal above, so this is the common start time of the bid
			// and ask bars.
			var maxTime = Math.Max(bidTimeExt, askTimeExt);
			var openTimeCommon = new DateTime(maxTime, DateTimeKind.Utc);
			var intervalAsk_SessType = intervalAsk != null ? intervalAsk.Session : MainTypes.MAIN_CONTINUOUS1;

			quoteMsgT.quoteAdditionalInfo.AccumultedVolume = (int)volumeAccumulated;
			quoteMsgT.ApplyData(m_data, -200, 1, ask,
				bid, openTimeCommon, aggregatedVolume, bidVolume, intervalAsk_SessType);

			quoteMsgT.quoteAdditionalInfo.CrossPrice = crossRate;
			quoteMsgT.quoteAdditionalInfo.InstrumentDescription = m_data;
			quoteMsgT.quoteAdditionalInfo.Day = openTimeCommon.Day;
			quoteMsgT.quoteAdditionalInfo.Ticks = maxTime;
			quoteMsgT.quoteAdditionalInfo.Send = newDayQuote;

			var lastDealMsg = message_container.Quote3;

			var intervalLastDeal_SessType1 = intervalLastDeal != null ? intervalLastDeal.Session : MainTypes.MAIN_CONTINUOUS1;
			var intervalLastDeal_LType = intervalLastDeal != null ? intervalLastDeal.AgressorFlag : (Quote3Message.AgressorFlagType)255;

			var openTime3 = new DateTime(lastDealTimeExt, DateTimeKind.Utc);

			lastDealMsg.TradableId = m_data.TradableId;
			lastDealMsg.QuoteRouteId = -200;
			lastDealMsg.cTime = openTime3;
			lastDealMsg.Price = lastDealPrice;
			lastDealMsg.Size = lastDealVolume;
			lastDealMsg.SessionFlag = intervalLastDeal_SessType1;
			lastDealMsg.LType = intervalLastDeal_LType;
			lastDealMsg.quoteAdditionalInfo.CrossPrice = crossRate;
			lastDealMsg.quoteAdditionalInfo.InstrumentDescription = m_data;
			lastDealMsg.quoteAdditionalInfo.Day = openTime3.Day;
			lastDealMsg.quoteAdditionalInfo.Ticks = lastDealTimeExt;
			lastDealMsg.quoteAdditionalInfo.Send = newDayLastDeal;

			return new Quote(quoteMsgT, lastDealMsg);
		}

		/// <summary>
		/// Fills barQuotes with the current bar's quotes and then advances the group. For a chart
		/// type other than 0, each prices entry yields one quote, spaced evenly from just after the
		/// open time. Example: open 1000, close 1400, offset 0 and 4 entries give times 1001, 1101,
		/// 1201 and 1301. Otherwise a single Open quote is built.
		/// </summary>
		private void FillBarQuotes()
		{
			var series = cig.currentItem;
			var offset = cig.currentIndex;
			var ticks = series.GetOpenTime(offset) + timezonediff;
			var quoteTime = ticks + 1;

			// An open time plus offset of -1 gives 0 here; the first slot is then set to null and
			// the group is not advanced.
			if (quoteTime == 0)
			{
				barQuotePointer = 0;
				barQuotes[barQuotePointer] = null;
				return;
			}

			var count = prices.Length;
			if (count > 0 && series.ChartType != 0)
			{
				var timeOffset = (series.GetCloseTime(offset) - ticks) / count;
				for (var i = 0; i < count; i++)
				{
					var tmpP = prices[i];
					barQuotes[i] = CreateAbstractBarItem(tmpP, quoteTime, i);
					quoteTime += timeOffset;
				}
			}
			else
			{
				barQuotes[0] = CreateAbstractBarItem(OnePrices, quoteTime, 0);
			}

			barQuotePointer = 0;
			cig.Advance();
		}

		#endregion

		#region Quote generator thread

		/// <summary>
		/// The producer loop runs until the thread is aborted. Each pass handles a pending reset,
		/// idles while generationDone is set, and then checks that the slot quotesPerBar past
		/// destPointer is null. A null slot means the consumer has already taken it, so the whole
		/// bar fits and one free slot still follows it. Example: buffer 10, destPointer 8 and 3
		/// quotes per bar give offsetEnd 1; once slot 1 is null, slots 8, 9 and 0 are written.
		/// </summary>
		private void CreateQuotesThread(object obj)
		{
			while (true)
			{
				if (needReset2)
				{
					DataPreparing();
					needReset2 = false;
				}
				if (generationDone)
				{
					Thread.Sleep(50);
					continue;
				}

				currentOffset = cig.currentIndex;
				offsetEnd = destPointer + quotesPerBar;

				if (offsetEnd >= quotesQueueBufferSize)
				{
					offsetEnd -= quotesQueueBufferSize;
				}

				if (quotes[offsetEnd] == null)
				{
					var ticks = list.GetOpenTime(currentOffset) + this.timezonediff;
					var quoteTime = ticks + 1;

					// An open time plus offset of -1 ends generation for both the thread and the
					// reader.
					if (ticks == -1)
					{
						generationDone = true;

						quotesGenerationDone = true;

						continue;
					}

					if (list.ChartType == 0)
					{
						var quote = CreateAbstractBarItem(OnePrices, quoteTime, index: 0);

						firstQuoteMessage = quote.Quote1;

						// The stop condition is reaching emptyOffset or passing end; the quote
						// just built is then not queued.
						if (currentOffset >= emptyOffset || firstQuoteMessage.quoteAdditionalInfo.Ticks > end)
						{
							generationDone = true;

							quotesGenerationDone = true;

							continue;
						}

						// NewDayQuote is set on the first queued quote and whenever the Day value
						// differs from the previous queued quote.
						if (lastQuoteMessage == null || firstQuoteMessage.quoteAdditionalInfo.Day != lastQuoteMessage.quoteAdditionalInfo.Day)
						{
							firstQuoteMessage.quoteAdditionalInfo.NewDayQuote = true;
						}
						else
						{
							firstQuoteMessage.quoteAdditionalInfo.NewDayQuote = false;
						}

						lastQuoteMessage = firstQuoteMessage;

						quotes[destPointer] = quote;
						destPointer++;

						if (destPointer >= quotesQueueBufferSize)
						{
							destPointer -= quotesQueueBufferSize;
						}
					}
					else
					{
						var timeOffset = (list.GetCloseTime(currentOffset) - ticks) / quotesPerBar;

						for (var i = 0; i < quotesPerBar; i++)
						{
							var tmpP = prices[i];
							var quote = CreateAbstractBarItem(tmpP, quoteTime, i);
							firstQuoteMessage = quote.Quote1;

							// Once the stop condition holds, the remaining quotes of the bar are
							// still built but not queued.
							if (currentOffset >= emptyOffset || firstQuoteMessage.quoteAdditionalInfo.Ticks > end)
							{
								generationDone = true;

								quotesGenerationDone = true;
							}
							else
							{
								if (lastQuoteMessage == null || firstQuoteMessage.quoteAdditionalInfo.Day != lastQuoteMessage.quoteAdditionalInfo.Day)
								{
									firstQuoteMessage.quoteAdditionalInfo.NewDayQuote = true;
								}
								else
								{
									firstQuoteMessage.quoteAdditionalInfo.NewDayQuote = false;
								}

								lastQuoteMessage = firstQuoteMessage;

								quotes[destPointer] = quote;
								destPointer++;

								if (destPointer >= quotesQueueBufferSize)
								{
									destPointer -= quotesQueueBufferSize;
								}

								quoteTime += timeOffset;
							}
						}
					}

					// The group moves to the next bar only after every quote of this bar has been
					// handled.
					cig.Advance();
				}
				else
				{
					spinsCountGeneration++;
					if (spinsCountGeneration > 100)
					{
						spinsCountGeneration = 0;
						Thread.Sleep(1);
					}
				}
			}
		}

		#endregion

		#region Constructor / Dispose

		/// <summary>
		/// The order matters. The buffer and pool come first, the group is prepared before its
		/// currentItem is read, and pointSize and crossRate are derived before DataPreparing starts
		/// the generator thread. Quotes can therefore be produced before the constructor returns.
		/// </summary>
		internal HistoricalQuoteSource(CashItemGroup cashItemGroup, int count, PriceType[][] prices, DateTime start, DateTime end)
		{
			SetQuoteBufferSize(count);

			cashItemGroup.Prepare();
			cig = cashItemGroup;
			this.prices = prices;
			this.start = start;
			this.end = end.Ticks;
			var bars = cashItemGroup.currentItem;
			this.m_data = bars.InstrumentDescription.ChangeRouteToTESTER();
			this.TradableId = m_data.TradableId;
			this.SourceName = m_data.TradableId;

			// Sized prices.Length for bars with a nonzero Period, else 1, matching what
			// FillBarQuotes writes.
			barQuotes = new Quote[bars.Period != 0 ? prices.Length : 1];
			var instrument = bars.GetInstrument();
			if (instrument != null)
			{
				if (instrument.FirstQuote != null)
				{
					var message = instrument.FirstQuote;
					// Subtracting in decimal makes a spread such as 1.1001 − 1.1000 come out as
					// exactly 0.0001.
					pointSize = (double)((decimal)message.Ask - (decimal)message.Bid);
				}
				if (pointSize == 0)
				{
					pointSize = instrument.PointSize;
				}

				crossRate = instrument.DataCache.CrossRates.GetCrossPrice(instrument);
			}
			// Final fallbacks: a zero pointSize becomes 0.00001 and a zero crossRate becomes 1.
			if (pointSize == 0)
			{
				pointSize = 0.00001;
			}
			if (crossRate == 0)
			{
				crossRate = 1;
			}
			DataPreparing();
		}

#endregion

		private int quotesQueueBufferSize;

		/// <param name="count"></param>
		private void SetQuoteBufferSize(int count)
		{
			// Integer division shrinks the buffer as count grows. Count 0–9 gives 100000 slots,
			// and count 95 gives 100000/10 = 10000.
			quotesQueueBufferSize = 100000 / ((count / 10) + 1);

			quotes = new Quote[quotesQueueBufferSize];
			quoteCache = new QuotePairPool(quotesQueueBufferSize);
		}

		#region Implements QuoteSource

		/// <summary>
		/// GetNewQuote
		/// </summary>
		public Quote GetNewQuote()
		{
			// The consumer side spins while its slot is empty, sleeping 10 ms every 100 spins, and
			// returns null once generation is done. Clearing the slot is what frees it for the
			// producer's check.
			var quote = quotes[sourcePointer];
			if (quote == null)
			{
				while ((quote = quotes[sourcePointer]) == null)
				{
					if (quotesGenerationDone)
					{
						return null;
					}

					spinsCountReading++;
					if (spinsCountReading > 100)
					{
						spinsCountReading = 0;
						Thread.Sleep(10);
					}
				}
			}

			quotes[sourcePointer] = null;
			sourcePointer++;

			if (sourcePointer >= quotesQueueBufferSize)
			{
				sourcePointer -= quotesQueueBufferSize;
			}

			return quote;
		}

		/// <summary>
		/// CurTime
		/// </summary>
		public DateTime CurTime
		{
			get
			{
				// Peeks at the next unread quote without taking it, and returns tick 0 while none
				// is ready.
				var quote = quotes[sourcePointer];
				if (quote == null || quote.Quote1 == null)
				{
					return new DateTime(0);
				}

				return quote.Quote1.cTime;
			}
		}

		/// <summary>
		/// GetCount
		/// </summary>
		public int GetCount()
		{
			// Returns the expected quote count for the current series over the range. For a
			// nonzero Period it compares that count with the opposite bid/ask slot and warns when
			// they differ by more than 1%. Example: 1000 against 980 is 2% and warns.
			var series = cig.currentItem;
			var count = CountQuotes(series);

			if (series.Period != 0)
			{
				var otherCount = count;
				if (cig.currentSlot == 0)
				{
					otherCount = CountQuotes(cig.items[1]);
				}
				else if (cig.currentSlot == 1)
				{
					otherCount = CountQuotes(cig.items[0]);
				}

				if (series != null && otherCount != 0 && (double)Math.Abs(count - otherCount) / count > 0.01)
				{
					Utils.LogWarn(string.Format("History on {0} seems to be broken - some data is missing", series.GetInstrument()));
				}
			}

			return count;
		}

		/// <summary>
		/// Counts the bars inside the start–end range and multiplies by the quotes per bar. It
		/// returns 0 for an empty series, a reversed range or no overlap.
		/// </summary>
		private int CountQuotes(CandleSeries series)
		{
			if (series == null || series.Count == 0)
			{
				return 0;
			}

			if (start.Ticks > end)
			{
				return 0;
			}

			var firstTime = series.GetOpenTime(0);
			var lastTime = series.GetCloseTime(series.Count - 1);

			if (end < firstTime || start.Ticks > lastTime)
			{
				return 0;
			}

			var first = 0;
			if (start.Ticks > firstTime)
			{
				first = GetLeftOffsetFor(series, start.Ticks);
			}

			var last = series.Count;
			if (end < lastTime)
			{
				last = GetLeftOffsetFor(series, end);
			}

			return (last - first) * (series.Period != 0 ? prices.Length : 1);
		}

		/// <summary>
		/// Reset
		/// </summary>
		public void Reset() { needReset2 = true; }

		/// <summary>
		/// DataPreparing
		/// </summary>
		private void DataPreparing()
		{
			// Setting generationDone first makes the producer idle while the state is rewound. The
			// finally block clears it, so generation resumes even when a step throws, because the
			// catch swallows the exception.
			generationDone = true;

			try
			{
				for (var i = 0; i < 3; i++)
				{
					cig.itemIndices[i] = SetStartOffset(cig.items[i]);
				}

				cig.UpdateCurrent();

				destPointer = 0;
				sourcePointer = 0;

				quotesGenerationDone = false;

				emptyOffset = 0;

				for (var i = 0; i < quotes.Length; i++)
				{
					quotes[i] = null;
				}

				// The thread is started only on the first call; later resets reuse it.
				if (threadGeneratingQuotes == null)
				{
					threadGeneratingQuotes = TradeCluster.ThreadHelper.StartThread(new WaitCallback(CreateQuotesThread), null);
					threadGeneratingQuotes.Name = "Quote source generation";
				}

				list = cig.currentItem;
				currentOffset = cig.currentIndex;
				emptyOffset = list.Count;

				quotesPerBar = this.prices.Length;

				// Chart type 0 series yield one quote per bar, whatever prices holds.
				if (cig.currentItem.ChartType == 0)
				{
					quotesPerBar = 1;
				}

				v1 = new double[quotesPerBar];
				v0 = new double[quotesPerBar];
				v2 = new double[quotesPerBar];
				offsetEnd = 0;

				lastQuoteMessage = null;
				firstQuoteMessage = null;
			}
			catch
			{

			}
			finally
			{
				generationDone = false;
			}
		}

		/// <summary>
		/// SetStartOffset
		/// </summary>
		private int SetStartOffset(CandleSeries il)
		{
			// Returns the first bar to use for start, or -1 for a null or empty series. A failed
			// search falls back to bar 0. If the found bar opens before start and a next bar
			// exists, that next bar is used; for example, with bars at 10:00 and 10:05 and start
			// 10:02, the 10:05 bar is chosen.
			var offsT = -1;

			if (il == null || il.Count == 0)
			{
				return -1;
			}

			offsT = GetLeftOffsetFor(il, start.Ticks);
			if (offsT == -1)
			{
				offsT = 0;
			}
			else
			{
				var interval = il.GetInterval(offsT);

				if (interval != null)
				{
					if (interval.LeftTime.Ticks < this.start.Ticks && il.Count > (offsT + 1))
					{
						offsT++;
					}
				}
			}
			
			return offsT;
		}

		/// <summary>
		/// Searches the whole index range 0..Count-1 of the series, and returns -1 without
		/// searching when the series is empty.
		/// </summary>
		private int GetLeftOffsetFor(CandleSeries il, long time)
		{
			if (il.Count > 0)
				return CandleSeries.IndexOf(il.b, time, 0, il.Count - 1, false);

			return -1;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Aborts the generator thread, drops the buffer and disposes the message pool.
		/// </summary>
		public void Dispose()
		{
			if (threadGeneratingQuotes != null)
			{
				threadGeneratingQuotes.Abort();

				threadGeneratingQuotes = null;
			}

			list = null;
			quotes = null;

			if (quoteCache != null)
			{
				quoteCache.Dispose();
				quoteCache = null;
			}
		}

		#endregion
	}
	#endregion

	#region Internal class RandomQuoteSource

	/// <summary>
	/// RandomQuoteSource
	/// </summary>
	internal class RandomQuoteSource : ITimeSource, ICounter
	{
		#region Private

		private readonly Random rnd;
		/// <summary>
		/// Counts the quotes handed out; CurTime advances 15 seconds per quote from a fixed base,
		/// and Reset returns it to 0.
		/// </summary>
		private int idx;

		#region RandomQuoteSource
		/// <summary>
		/// RandomQuoteSource
		/// </summary>
		internal RandomQuoteSource(CashItemGroup cashItemGroup, PriceType[][] prices, DateTime start, DateTime end)
		{
			rnd = new Random();
		}

		#endregion

		#endregion

		#region Implements QuoteSource

		/// <summary>
		/// CurTime
		/// </summary>
		public DateTime CurTime => new DateTime(2014, 1, 1).AddSeconds(15 * idx);


		#region Dispose
		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
		}
		#endregion

		/// <summary>
		/// GetNewQuote
		/// </summary>
		public Quote GetNewQuote()
		{
			// The bid is random in [1, 2), and the ask is 0.00005 above it; for example, a bid of
			// 1.3 gives an ask of 1.30005. The last deal is at the bid, and every size is 1.
			var k = rnd.NextDouble() + 1;
			var b = 0.0;

			b = k + 0.00005;

			var QuoteMessageT1 = new Quote1Message();

			QuoteMessageT1.TradableId = "EUR/USD";
			QuoteMessageT1.QuoteRouteId = -200;
			QuoteMessageT1.Ask = b;
			QuoteMessageT1.Bid = k;
			QuoteMessageT1.AskSize = 1;
			QuoteMessageT1.BidSize = 1;
			QuoteMessageT1.cTime = CurTime;

			QuoteMessageT1.quoteAdditionalInfo = new QuoteAdditionalInfo();
			QuoteMessageT1.quoteAdditionalInfo.InstrumentDescription = InstrumentDescription.CreateInstrumentDescription(LorbeVik.Cache.Instruments.InstrumentTypeEnum.Currency, "EUR/USD", "EUR/USD", "EUR/USD", -200);

			var lastDealMsg = new Quote3Message();

			lastDealMsg.TradableId = "EUR/USD";
			lastDealMsg.QuoteRouteId = -200;
			lastDealMsg.cTime = CurTime;
			lastDealMsg.Price = k;
			lastDealMsg.Size = 1;

			lastDealMsg.quoteAdditionalInfo = QuoteMessageT1.quoteAdditionalInfo;

			// Indices 0 through maxQuotes−1 return quotes, so exactly maxQuotes pairs are produced
			// before null; the counter still advances on each later call.
			if (idx++ >= maxQuotes)
			{
				return null;
			}

			return new Quote(QuoteMessageT1, lastDealMsg);
		}

		private const int maxQuotes = 10000000;

		/// <summary>
		/// GetCount
		/// </summary>
		public int GetCount()
		{
			// The result is maxQuotes divided by a random 1..99, so it changes on every call; for
			// example, 7 gives 1428571.
			return maxQuotes / rnd.Next(1, 100);
		}

		/// <summary>
		/// Reset
		/// </summary>
		public void Reset()
		{
			idx = 0;
		}
		#endregion
	}

	#endregion
}
