/*
 * Keeps one shared CashItemSubscription per chart host and sends history requests for hosts to the
 * vendor stream. Subscribe finds or creates the host's subscription and adds the listener.
 * Unsubscribe removes the listener and disposes the subscription once no listeners remain.
 * RequestHistory builds a HistoryRequest from the host's instrument and quote cache and sends it
 * only while the vendor connection is up.
 */
using System.Linq;
using App.Alerts;
using com.TalnoNor.Trading.util;
using TradeHistory;
using OrderTypes;
using Connections;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Charting3
{
    public class ChartDataManager
	{
		TradingDataManager dataCache;
		List<CashItemSubscription> memoryHistory;
        public ChartDataManager(TradingDataManager multiDataCache)
		{
			memoryHistory = new List<CashItemSubscription>();
			// Falls back to the application's trade manager when no cache is passed. If dataCache
			// still ends up null, every history send is skipped by the null-conditional chain in
			// GetBarAnalysisSubscribeService.
			dataCache = multiDataCache ?? (TradeApplication.Instance != null ? TradeApplication.Instance.TradeManager : null);
		}

		public void ClearSubscriptions()
		{
			// Entries are dropped without calling Dispose on them.
			memoryHistory.Clear();
		}

		public void Subscribe(IQuoteListener listener, ChartHost cashItem)
		{
			if (cashItem == null || cashItem.Quotes == null)
				return;

			if (!VolumeStatistics.IsValidItem(cashItem))
				return;

			lock (memoryHistory)
			{
				// Lookup compares host references, so with all changes made under this lock each
				// host has at most one subscription in the list.
				var time = memoryHistory.FirstOrDefault((x) => x.Item == cashItem);

				if (time == null)
				{
					time = CashItemSubscription.Create(cashItem);

					memoryHistory.Add(time);
				}

				time.AddListener(listener);
			}
		}

		public void Unsubscribe(IQuoteListener listener, ChartHost cashItem)
		{
			if (cashItem == null || cashItem.Quotes == null)
				return;

			lock (memoryHistory)
			{
				CashItemSubscription time = memoryHistory.FirstOrDefault((x) => x.Item == cashItem);

				if (time == null)
					return;

				time.RemoveListener(listener);

				// Disposing at zero listeners unsubscribes from the provider, and a later
				// Subscribe for the same host creates a fresh subscription.
				if (time.ListenerCount == 0)
				{
					time.Dispose();
					memoryHistory.Remove(time);
				}
			}
		}

        VendorConnection2 GetBarAnalysisSubscribeService()
        {
            return dataCache?.DCache?.VendorStream as VendorConnection2;
        }

        static ClientSession GetHistoricalBarDataAnalysisRequest(IBarCollection data, HistoryRequest historyParams, object token = null)
        {
            // Only a boxed CancellationToken is used; any other token, null included, yields a
            // default token.
            return new ClientSession()
            {
                Connection = data,
                Transport = historyParams,
                CancelToken = token is CancellationToken ? (CancellationToken)token : new CancellationToken()
            };
        }

        HistoryRequest GetParamsForCluster(Trading.Orders.IInstrument instrument, QuoteCache qc, long from, long to, bool forceReload = false)
        {
            HistoryRequest parameters = new HistoryRequest { Options = new TimeFrameInfo(0, 4), AutoUpdate = false, StartTicks = from, EndTicks = to };
            parameters.SetInstrument(instrument);
            parameters.IsReady = forceReload;
            var pc = qc?.GetVendorCatalog();
            var mdc = pc?.TradeConnection;
            // Comment gets the current vendor user's account id, or an empty string when the
            // catalog, connection, user or account is missing.
            parameters.Comment = mdc != null && mdc.CurrentUser != null && mdc.CurrentUser.Account != null ? mdc.CurrentUser.Account.AccountId : "";
            return parameters;
        }

        private void SendLoadRequestBarAnalysis(IBarCollection data, HistoryRequest historyParams, object cancelToken = null)
        {
            var sv = GetBarAnalysisSubscribeService();
            if (sv == null || !sv.Connected)
                return;

            try
            {
                var request = GetHistoricalBarDataAnalysisRequest(data, historyParams, cancelToken);
                sv.SendMessageToVendor(request);
            }
            catch (Exception exc)
            {
                // Send failures are logged and swallowed, so RequestHistory still returns the
                // parameters to its caller.
                Utils.LogException(exc);
            }
        }

        public HistoryRequest RequestHistory(ChartHost item, long from, long to, object token = null, bool forcereload = false)
        {
            if (item == null)
                return null;
            // Both bounds must be positive; zero or a negative value on either returns null
            // without sending or refreshing.
            if (from <= 0 || to <= 0)
                return null;

            var parameters = GetParamsForCluster(item.GetInstrument(), item.Quotes, from, to, forcereload);

            SendLoadRequestBarAnalysis(item, parameters, token);
            // Refresh runs even when SendLoadRequestBarAnalysis returned early, for example while
            // disconnected.
            item.Refresh();
            return parameters;
        }
	}
}
