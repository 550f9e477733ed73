/*
 * Lazily created single instance that fills gaps in cached tick history. It works only while tick
 * auto-loading is an allowed function and the app is not locked. AddInstrumentRequest collects
 * unique instrument/timeframe items on the first connection's autoLoadItems list.
 * RequestTickLoading hands that list to a background worker. The worker asks the history cache
 * store which intervals it already holds, then requests each gap and the stretch to the end of
 * today in one-day chunks.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace OrderTypes
{
	internal class TickHistoryLoader
	{
		public static TickHistoryLoader Instance
		{
			get
			{
				// Created on first access; the private constructor leaves this property as the
				// only way to get an instance.
				if (TickHistoryLoader.instance == null)
				{
					TickHistoryLoader.instance = new TickHistoryLoader();
				}
				return TickHistoryLoader.instance;
			}
		}

		private TickHistoryLoader()
		{
		}

		private bool IsAutoLoadingEnabled
		{
			get
			{
				return !com.TalnoNor.Trading.util.Utils.IsLocked && TradeHistory.TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_AUTOMATIC_TICK_DATA_LOADING");
			}
		}

		public void RequestTickLoading()
		{
			if (!this.IsAutoLoadingEnabled)
			{
				return;
			}
			Connections.VendorConnection connection = TradeHistory.TradeApplication.Instance.FirstConnection;
			if (connection == null)
			{
				return;
			}
			if (connection.autoLoadItems == null || connection.autoLoadItems.Count == 0)
			{
				return;
			}
			// The worker receives the connection's list object itself.
			TradeHistory.ThreadRunner.StartBackground(new WaitCallback(this.LoadTicksWorker), connection.autoLoadItems);
		}

		private void LoadTicksWorker(object par)
		{
			List<Connections.AutoLoadItem> list = (List<Connections.AutoLoadItem>)par;
			TradeHistory.HistoryDatabase cacheStore = TradeHistory.ConnectionManager.CacheStore;
			// Without a cache store no history is requested.
			if (cacheStore == null)
			{
				return;
			}
			foreach (Connections.AutoLoadItem item in list)
			{
				IInstrument instrument = TradeHistory.TradeApplication.Instance.TradeManager.DCache.Instruments.FindInstrument(item.Instrument);
				if (instrument != null)
				{
					Charting3.HistoryRequest request = this.CreateRequest(instrument, item.Period, item.HistoryType);
					List<TradeHistory.TimeRange> intervals = cacheStore.GetRequestedIntervals(request);
					DateTime now = com.TalnoNor.Trading.util.Utils.ServerUtcTime;
					// With nothing cached, the range runs from midnight yesterday to 23:59:59
					// today. For example, at 14:00 on day D it runs from day D-1 00:00 to day D
					// 23:59:59.
					if (intervals == null || intervals.Count == 0)
					{
						DateTime dateTime = now.AddDays(-1.0);
						this.LoadTicks(request, new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 0, 0, 0).Ticks, new DateTime(now.Year, now.Month, now.Day, 23, 59, 59).Ticks);
					}
					else
					{
						// Loads the gap between each interval's end and the next one's start, then
						// from the last end to the end of today. With intervals [A1,A2] and
						// [B1,B2] it loads A2..B1, then B2..today's end; nothing before A1 is
						// requested.
						long num = 0L;
						long num2 = 0L;
						for (int i = 0; i < intervals.Count; i++)
						{
							if (i == 0)
							{
								num = intervals[i].ToTicks;
							}
							else
							{
								num2 = intervals[i].FromTicks;
								this.LoadTicks(request, num, num2);
								num = intervals[i].ToTicks;
							}
						}
						this.LoadTicks(request, num, new DateTime(now.Year, now.Month, now.Day, 23, 59, 59).Ticks);
					}
				}
			}
		}

		private Charting3.HistoryRequest CreateRequest(IInstrument instrument, int period, int historyType)
		{
			Charting3.HistoryRequest request = new Charting3.HistoryRequest();
			// The selected account id goes into the request's Comment; every chunk copies this
			// base request.
			request.Comment = TradeHistory.TradeApplication.Instance.Session.SelectedAccount.AccountId;
			request.SetInstrument(instrument);
			request.Options = new Charting3.TimeFrameInfo(period, historyType);
			request.IsSpread = true;
			return request;
		}

		private void LoadTicks(Charting3.HistoryRequest baseRequest, long from, long to)
		{
			while (from <= to)
			{
				// 864000000000 ticks is one day at 10^7 ticks per second. Chunks start at from and
				// step one day until from passes to, so from = to still sends one chunk and the
				// last chunk can end past to. For example, a span of 1.5 days sends two chunks.
				long num = from + 864000000000L;
				Charting3.HistoryRequest request = new Charting3.HistoryRequest(baseRequest);
				request.StartTicks = from;
				request.EndTicks = num;
				if (com.TalnoNor.Trading.util.Utils.IsDirtyUi)
				{
					string str = "Silent download ticks history for ";
					string str2;
					if (baseRequest.Instrument == null)
					{
						str2 = baseRequest.TradableId;
					}
					else
					{
						str2 = baseRequest.Instrument.DisplayName;
					}
					com.TalnoNor.Trading.util.Utils.Log(str + str2 + " from " + request.StartTime.ToString("dd.MM.yyyy H:mm:ss.fffffff") + " to " + request.StartTime.ToString("dd.MM.yyyy H:mm:ss.fffffff"), Array.Empty<object>());
				}
				// Sent only when a first connection exists; otherwise the chunk is skipped.
				TradeHistory.TradeApplication.Instance.FirstConnection?.GetHistory2(request);
				from += 864000000000L;
			}
		}

		public void AddInstrumentRequest(LorbeVik.Cache.Instruments.InstrumentDescription instrDescr, Charting3.TimeFrameInfo timeFrameInfo)
		{
			if (!this.IsAutoLoadingEnabled)
			{
				return;
			}
			if (instrDescr == null)
			{
				return;
			}
			// Rejected when TimeFrameInfo.AreEqual finds the timeframe equal to null.
			if (Charting3.TimeFrameInfo.AreEqual(timeFrameInfo, null))
			{
				return;
			}
			// Only timeframes with a period of 0 or less are kept.
			if (timeFrameInfo.Period > 0)
			{
				return;
			}
			Connections.VendorConnection connection = TradeHistory.TradeApplication.Instance.FirstConnection;
			if (connection == null)
			{
				return;
			}
			if (connection.autoLoadItems == null)
			{
				// The list is created on first use, so RequestTickLoading finds items here.
				connection.autoLoadItems = new List<Connections.AutoLoadItem>();
			}
			List<Connections.AutoLoadItem> items = connection.autoLoadItems;
			int period = timeFrameInfo.Period;
			int historyType = timeFrameInfo.HistoryType;
			foreach (Connections.AutoLoadItem item in items)
			{
				// A matching instrument (by ==), period and history type means the item is already
				// listed, so nothing is added.
				if (item.Instrument == instrDescr && item.Period == period && item.HistoryType == historyType)
				{
					return;
				}
			}
			items.Add(new Connections.AutoLoadItem
			{
				Instrument = instrDescr,
				Period = period,
				HistoryType = historyType
			});
		}

		private static TickHistoryLoader instance;
	}
}
