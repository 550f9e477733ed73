/*
 * Loads chart history for requests and serves as the base for derived providers. LoadHistory hands
 * the request to the local storage loader or the binary database loader when one applies.
 * Otherwise it converts the request to its base period, clamps and aligns it, reads what the cache
 * holds, fetches the missing ranges through the supplied delegate while writing them to the cache,
 * drops non-main sessions if asked and merges the bars to the requested period. Derived classes
 * change the chunk size, order types and reload id request through virtual members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using App.Alerts;
using ChartHistory;
using ChartServices;
using Charting3;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Connections;
using HistoryLoading;
using OrderTypes;
using PatternPrediction;
using TradeHistory;
using LorbeVik.Cache.Routes;
using Utilities;

namespace Trading.History
{
	public class HistoryProvider : EventQueue<Message>
	{
		protected const int NoBasePeriod = 0;

        protected ConnectionBase messageListener;
        private HistoryStorage.HistoryLoader localHistoryLoader;
        private HistoryCache.HistoryLoader databaseHistoryLoader;

		/// <summary>
		/// Ten days in ticks; FillHistoryChunks passes it to HistoryFiller as the longest chunk.
		/// </summary>
		protected virtual long MAX_TICKS_PER_REQUEST { get { return 10 * TimeSpan.TicksPerDay; } }

		/// <summary>
		/// RegisterOrderTypes runs before the loaders are created, and because it calls the virtual
		/// GetAllowedOrderTypes, an override runs before the derived constructor's body.
		/// </summary>
		public HistoryProvider(string name, bool enabled = true) : base(name, enabled)
		{
			RegisterOrderTypes();

			localHistoryLoader = new HistoryStorage.HistoryLoader(this);
			databaseHistoryLoader = new HistoryCache.HistoryLoader(this);
		}

		public HistoryProvider() : this(string.Empty, true) { }

		protected virtual ArrayList GetReportTypes()
		{
			return new ArrayList();
		}

        /// <summary>
        /// Order matters here. lastBarNeedToReload is read from the raw end before ClampEndToNow
        /// caps it, and the base period is set before AlignToPeriod so that alignment uses it. The
        /// cache is read only after both. historyParams is changed in place, and the original
        /// period is saved first and passed to MergeIntervals with the step.
        /// </summary>
        public List<BaseInterval> LoadHistory(HistoryRequest historyParams, HistoryRequestHandler loadFromServer, CancellationToken token)
        {
            if (HistoryStorage.HistoryLoader.ShouldUseLocalHistory(historyParams))
                return localHistoryLoader.LoadHistory(historyParams, loadFromServer, token);

            if (HistoryCache.HistoryLoader.UseBinaryDatabase)
                return databaseHistoryLoader.LoadHistory(historyParams, loadFromServer, token);

            int originalPeriod = historyParams.Options.Period;
			int step = ConvertToBasePeriod(historyParams);

            long quoteSubscriptionTicks = Utils.ServerUtcTime.Ticks;
            bool lastBarNeedToReload = false;
            if (historyParams.EndTicks >= quoteSubscriptionTicks)
                lastBarNeedToReload = true;

            IHistoryLoader dbHistoryCache = ConnectionManager.CacheStore;
            ClampEndToNow(historyParams);
            ApplyReloadHistoryId(historyParams, dbHistoryCache);
            AlignToPeriod(historyParams);
            ChartLogger.WriteChartLog("Start Extract History FromDB");
            HistoryLoadResult result = dbHistoryCache.LoadHistoryResult(historyParams);
            ChartLogger.WriteChartLog("End Extract History FromDB");
            // For a ready request, the cache's list of missing ranges is replaced by the whole
            // request, so the server is asked for all of it.
            if (historyParams.IsReady)
            {
                result.HistoryParams.Clear();
                result.HistoryParams.Add(historyParams);
                historyParams.IsTicksLoaded = true;
            }
            // When the request counts as loaded, the server is not contacted and the last bar is
            // not reloaded.
            if (!historyParams.IsLoaded)
            {
                ReloadLastBar(lastBarNeedToReload, result, historyParams);
                ChartLogger.WriteChartLog("Start Load History from server");
                LoadHistoryFromServer(result, historyParams, loadFromServer, token, dbHistoryCache);
                ChartLogger.WriteChartLog("End Load History from server");
            }
            RemoveNonMainSessions(result, historyParams);
            ChartLogger.WriteChartLog("Start MergeIntervals");
            MergeIntervals(historyParams, result, originalPeriod, step);
            ChartLogger.WriteChartLog("End MergeIntervals");
            return result.Bars;
        }


        internal void RemoveNonMainSessions(HistoryLoadResult result, HistoryRequest historyParams)
		{
			if (!historyParams.Options.OnlyMainSession)
				return;

			// Indexes are collected first and removed from the highest down, so that removing one
			// does not shift those still to be removed.
			List<int> delete = new List<int>();
			for (int i = 0; i < result.Bars.Count; i++)
			{
				if (!SessionPeriod.IsMainType(result.Bars[i].Session))
					delete.Add(i);
			}

			if (delete.Count == 0)
				return;

			for (int i = delete.Count - 1; i >= 0; i--)
				result.Bars.RemoveAt(delete[i]);
		}

		/// <summary>
		/// Each missing range is sent with the request's history type, period and priority.
		/// Received bars are appended to result.Bars and, unless the range is already marked
		/// history-loaded, handed to the cache as an InsertHistoryMessage. IsRecalculated is
		/// overwritten for every range, so the last one wins. Cancellation is checked after each
		/// call and discards that call's bars; a realtime range ends the loop after its bars are
		/// kept.
		/// </summary>
		public static void LoadHistoryFromServer(HistoryLoadResult result, HistoryRequest historyParams, HistoryRequestHandler loadFromServer, CancellationToken token, IHistoryLoader dbHistoryCache)
		{
			for (int i = 0; i < result.HistoryParams.Count; i++)
			{
				HistoryRequest param = new HistoryRequest(result.HistoryParams[i]);
				param.Options.HistoryType = historyParams.Options.HistoryType;

				param.Options.Period = historyParams.Options.Period;
				param.Priority = historyParams.Priority;

				List<BaseInterval> serverData = loadFromServer(param, token);

				historyParams.IsRecalculated = param.IsRecalculated;

				if (token.IsCancellationRequested)
					return;

				if (serverData != null)
				{
					result.Bars.AddRange(serverData);

					InsertHistoryMessage e = new InsertHistoryMessage();
					e.Period = historyParams.Options.Period;
					e.SourceId = historyParams.Options.HistoryType;
					e.Bars = serverData;
					e.HistoryParams = param;

					if (!param.IsHistoryLoaded)
						dbHistoryCache.ProcessHistoryMessage(e, result, historyParams.ShowOnChart, param.Label);

					if (param.IsRealtime)
					{
						historyParams.IsRealtime = param.IsRealtime;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Makes the newest cached bar be fetched again. A range from that bar's start to the
		/// request end replaces every missing range starting at or after it, and the last remaining
		/// range is cut to end where the new one starts. The range is then saved to the cache and
		/// the stale bar is removed. For example, a last bar at 10:00 with ranges 09:00–09:30 and
		/// 10:02–10:10 and an end of 10:10 leaves 09:00–09:30 and 10:00–10:10.
		/// </summary>
		internal void ReloadLastBar(bool reloadLastBar, HistoryLoadResult result, HistoryRequest historyParams)
		{
			if (reloadLastBar && result.Bars.Count != 0)
			{
				BaseInterval b = result.Bars[result.Bars.Count - 1];

				HistoryRequest hp2 = new HistoryRequest(historyParams);
				hp2.StartTicks = b.LeftTicks;
				hp2.EndTicks = historyParams.EndTicks;

				hp2.IsTicksLoaded = true;

				if (result.HistoryParams.Count > 0)
				{
					while (result.HistoryParams.Count > 0)
					{
						int index = result.HistoryParams.Count - 1;
						if (result.HistoryParams[index].StartTicks < hp2.StartTicks)
							break;

						result.HistoryParams.RemoveAt(index);
					}
				}

				if (result.HistoryParams.Count > 0)
				{
					var lastLoaded = result.HistoryParams[result.HistoryParams.Count - 1];
					if (lastLoaded.EndTicks > hp2.StartTicks)
						lastLoaded.EndTicks = hp2.StartTicks;
				}

				result.HistoryParams.Add(hp2);

				IHistoryLoader dbHistoryCache = ConnectionManager.CacheStore;
				dbHistoryCache.SaveHistory(hp2, result.DescriptionId, historyParams.Label);

				result.Bars.Remove(b);
			}
		}

		private void MergeIntervals(HistoryRequest historyParams, HistoryLoadResult result, int originalPeriod, int step)
		{
			result.Bars = HistoryProcessor.ProcessHistory(result.Bars, step, originalPeriod, historyParams);
		}

		/// <summary>
		/// Turns the request to the period the server keeps its history in (the base period of the
		/// request's period) and returns how many base bars make one bar of the request; the caller
		/// restores Options.Period afterwards.
		/// </summary>
		public virtual int ConvertToBasePeriod(HistoryRequest hp)
		{
			int basePeriod;
			int step = GetBaseStep(hp, out basePeriod);
			if (hp != null && hp.Options != null)
			{
				hp.Options.Period = basePeriod;
			}

			return step;
		}

		/// <summary>
		/// The base period the request's bars are built from (ticks for tick, range and second
		/// bars, a day for day, week, month and year bars, a minute otherwise; a period the
		/// instrument's connection does not give falls back to a supported one) and how many base
		/// bars make one bar (at least 1). The request is not changed.
		/// </summary>
		public static int GetBaseStep(HistoryRequest hp, out int basePeriod)
		{
			basePeriod = 0;
			// Without a request or options, the base period is 0 and the step is 1.
			if (hp == null || hp.Options == null)
			{
				return 1;
			}

			int period = hp.Options.Period;
			basePeriod = period;
			int barsCount = 1;
			Charting4.ChartPeriods allowed = hp.Instrument?.DataCache?.AllowedPeriods;
			// When ResolvePeriod fails, the period stays its own base with step 1.
			if (!PeriodHelper.ResolvePeriod(period, ref basePeriod, ref barsCount, allowed))
			{
				basePeriod = period;
				return 1;
			}

			return Math.Max(1, barsCount);
		}

		/// <summary>
		/// Treats the period as minutes and rounds StartTicks down and EndTicks up to whole
		/// multiples of it, counted from tick zero. Period 0 and multiples of 10093 are left alone.
		/// For example, period 5 turns 10:07–10:12 into 10:05–10:15. The division is done in
		/// decimal because tick counts exceed the range that a double holds exactly.
		/// </summary>
		internal void AlignToPeriod(HistoryRequest historyParams)
		{
			if (historyParams.Options.Period == 0 || historyParams.Options.Period % 10093 == 0)
				return;

			double minutes = historyParams.Options.Period;

			long newStep = (long)(minutes * 60d * TimeSpan.TicksPerSecond);

			historyParams.StartTicks = (long)(Math.Floor(historyParams.StartTicks / (decimal)newStep) * newStep);
			historyParams.EndTicks = (long)(Math.Ceiling(historyParams.EndTicks / (decimal)newStep) * newStep);
		}

		/// <summary>
		/// Any exception is swallowed. The collection is assigned to TradeManager.sessionCalendar
		/// only when the list is not empty and the application and its trade manager exist.
		/// </summary>
		protected void RegisterOrderTypes()
        {
            try
            {
                OrderTypeCollection a = new OrderTypeCollection();
                List<OrderTypeBase> b10 = GetAllowedOrderTypes();
                if (b10.Count > 0)
                {
                    for (int i = 0; i < b10.Count; i++)
                    {
                        a.AddOrderType(b10[i]);
                    }
                    if (TradeApplication.Instance != null && TradeApplication.Instance.TradeManager != null)
                    {
                        TradeApplication.Instance.TradeManager.sessionCalendar = a;
                    }
                }
            }
            catch
            {
            }
        }

		/// <summary>
		/// The five types come from fixed numeric codes; an override replaces the whole list.
		/// </summary>
		protected virtual List<OrderTypeBase> GetAllowedOrderTypes()
		{
			return new List<OrderTypeBase>
			{
				OrderTypeBase.CreateOrderType(10031),
				OrderTypeBase.CreateOrderType(10030),
				OrderTypeBase.CreateOrderType(10073),
				OrderTypeBase.CreateOrderType(10033),
				OrderTypeBase.CreateOrderType(10034)
			};
		}

		/// <summary>
		/// A null message is ignored; otherwise the CallOnMsgSndRcv hook runs before the message
		/// goes to messageListener, when one is set.
		/// </summary>
		public virtual void NotifyListeners(Message msg)
		{
			if (msg == null)
			{
				return;
			}
			this.CallOnMsgSndRcv(MessageFlow.MessagePrimaryReceived);
			if (messageListener != null)
			{
				messageListener.newMessage(this, msg);
			}
		}

		protected virtual void CallOnMsgSndRcv(MessageFlow msgType)
		{
		}

		/// <summary>
		/// Returns at once for the TESTER route name; for any other vendor it only validates that
		/// vendor against the application's first connection.
		/// </summary>
		public static void ClearVendorHistory(string vendorName)
		{
			if (vendorName == RouteNames.TESTER.ToString())
				return;

            VendorConnection connection = TradeApplication.Instance.FirstConnection;
            ConnectionManager.Current.ValidateConnection(vendorName, connection);
        }

		/// <summary>
		/// Runs only for a provider that implements IReloadHistoryProvider and has a tracker, and
		/// only the first time TryRegister sees the request's key. It sends the request and the
		/// cache's latest timestamp to GetReloadHistoryRequestID, then reloads the cached history
		/// when the reply's id is greater than that timestamp. With the base
		/// GetReloadHistoryRequestID, which does nothing, the reply is whatever msg.Fill already
		/// holds.
		/// </summary>
		internal void ApplyReloadHistoryId(HistoryRequest historyParams, IHistoryLoader dbHistoryCache)
		{
            IReloadHistoryProvider reloadHistoryCacheOwner = this as IReloadHistoryProvider;
			if (reloadHistoryCacheOwner == null)
				return;

			ReloadRequestTracker reloadHistoryCache = reloadHistoryCacheOwner.GetReloadHistoryIdCache();
			if (reloadHistoryCache == null)
				return;

			if (!reloadHistoryCache.TryRegister(historyParams))
			{
				ChartLogger.WriteChartLog("Start GetHistoryReload ID");

                long dBMaxDate = dbHistoryCache.GetLatestTimestamp(historyParams);
				TradeMessage2 msg = new TradeMessage2();
				msg.Side = historyParams;
				msg.OrderId = dBMaxDate;
                this.GetReloadHistoryRequestID(msg);
                ReloadHistoryId replyData = msg.Fill;
                long? reloadHistoryId = replyData?.ReloadId;
				if (reloadHistoryId.HasValue && reloadHistoryId.Value > dBMaxDate)
				{
					dbHistoryCache.ReloadHistory(historyParams, reloadHistoryId.Value, replyData.ReloadTime);
				}
				ChartLogger.WriteChartLog("End GetHistoryReload ID");
			}
		}

		/// <summary>
		/// Caps EndTicks at the current server UTC time; an earlier end is left alone.
		/// </summary>
		internal void ClampEndToNow(HistoryRequest historyParams)
		{
			long ticks = Utils.ServerUtcTime.Ticks;
			if (historyParams.EndTicks > ticks)
				historyParams.EndTicks = ticks;
		}

		public void FillHistoryChunks(VendorConnection2 stream, IBarCollection data, HistoryRequest rhp, CancellationToken token)
		{
			HistoryFiller.FillInChunks(stream, data, rhp, token, MAX_TICKS_PER_REQUEST);
		}

		/// <summary>
		/// AutoUpdate is set on the caller's request before it is sent; a failure is logged and
		/// rethrown.
		/// </summary>
		public void LoadStreamHistory(VendorConnection2 stream, IInstrument instrument, PatternPredictor data, HistoryRequest historyParams)
		{
			try
			{
				historyParams.AutoUpdate = true;
				List<BaseInterval> history = stream.GetHistory(historyParams);
				data.ProcessBars(history, instrument);
			}
			catch (Exception ex)
            {
				ChartLogger.WriteChartLog("Load stream history failed: " + ex.Message);
				throw;
			}
		}

		/// <summary>
		/// The base does nothing; derived providers put the reply into msg.Fill, which
		/// ApplyReloadHistoryId reads after this call.
		/// </summary>
		protected virtual void GetReloadHistoryRequestID(TradeMessage2 msg)
		{
		}
	}
}
