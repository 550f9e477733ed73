/*
 * Supplies VWAP code with bar history. GetVwapQuotes cuts the requested tick range into windows of
 * at most ten days. GetHistoryChunk turns each window into a HistoryRequest for the current user
 * and the settings' instrument and sends it through the application's first connection, with
 * BuildHistorySpec choosing the timeframe options. The windows' bars are concatenated in order,
 * and a cancelled or null reply adds nothing for its window.
 */
namespace MarketData
{
    internal class HistoryRequestBuilder : Trading.Scheduling.IVwapProvider
    {
        public System.DateTime LastUpdate => com.TalnoNor.Trading.util.Utils.ServerTime;

        public System.DateTime ComputeVwapTime(System.DateTime dateTime)
        {
            return TradeHistory.TradeApplication.Instance.Session.ToUtcTime(dateTime, TradeHistory.TradeApplication.Instance.TradeManager.DCache, true);
        }

        public System.Collections.Generic.List<Charting3.BaseInterval> GetVwapQuotes(VwapSettings vwapSettings, Charting.Interval<long> borders, System.DateTime quoteSubscriptionTime, System.Threading.CancellationToken token)
        {
            long leftBorder = borders.From;

            System.Collections.Generic.List<Charting3.BaseInterval> result = new System.Collections.Generic.List<Charting3.BaseInterval>();

            do
            {
                // 10 * 24 * 60 * 60 * 10000000 ticks is ten days. The do-while runs at least once,
                // so a range with From >= To still makes one request. For example, From at day 0
                // and To at day 25 give windows [0,10], [10,20] and [20,25].
                long rightLimit = System.Math.Min(leftBorder + (10 * 24 * 60 * 60 * 10000000L), borders.To);

                result.AddRange(this.GetHistoryChunk(vwapSettings, new Charting.Interval<long>(leftBorder, rightLimit), quoteSubscriptionTime, token));

                leftBorder = rightLimit;
            }
            while (leftBorder < borders.To);

            return result;
        }

        private System.Collections.Generic.List<Charting3.BaseInterval> GetHistoryChunk(VwapSettings vwapSettings, Charting.Interval<long> borders, System.DateTime quoteSubscriptionTime, System.Threading.CancellationToken token)
        {
            com.TalnoNor.Trading.cache.User user = TradeHistory.TradeApplication.Instance.TradeManager.CurrentUser;

            Charting3.HistoryRequest historyParams = new Charting3.HistoryRequest();
            historyParams.Pin = user != null ? user.Id : null;
            historyParams.Comment = user?.Account?.AccountId;
            historyParams.SetInstrument(vwapSettings.Instrument);
            historyParams.IsEnabled = false;
            historyParams.IsReady = vwapSettings.HistorySettings?.IsActive ?? false;

            // Cancellation is checked before the request is sent and again after it returns; in
            // both cases the caller gets an empty list instead of partial bars.
            if (token.IsCancellationRequested)
                return new System.Collections.Generic.List<Charting3.BaseInterval>();

            historyParams.StartTicks = borders.From;
            // The window end never passes quoteSubscriptionTime.
            historyParams.EndTicks = System.Math.Min(borders.To, quoteSubscriptionTime.Ticks);
            historyParams.Options = BuildHistorySpec(vwapSettings);

            System.Collections.Generic.List<Charting3.BaseInterval> bars = TradeHistory.TradeApplication.Instance.FirstConnection?.GetHistory2(historyParams);

            if (bars == null || token.IsCancellationRequested)
                return new System.Collections.Generic.List<Charting3.BaseInterval>();

            return bars;
        }

        internal static Charting3.TimeFrameInfo BuildHistorySpec(VwapSettings settings)
        {
            com.TalnoNor.Trading.cache.SpreadPlan spreadPlan = TradeHistory.TradeApplication.Instance.TradeManager.CurrentUser?.Account?.SpreadPlan;

            // With volume history the first argument is 0 and the second is 4 for Actual volume
            // mode or 1 otherwise. Without it they are 1 and the history step, falling back to the
            // instrument's default chart history type when HistorySettings?.Step yields null.
            if (settings.UseVolumeHistory)
                return new Charting3.TimeFrameInfo(0, settings.Instrument.VolumeHistoryMode == Charting3.VolumeHistoryMode.Actual ? 4 : 1, spreadPlan);
            else
                return new Charting3.TimeFrameInfo(1, settings.HistorySettings?.Step ?? settings.Instrument.DefaultChartHistoryType, spreadPlan);
        }
    }
}
