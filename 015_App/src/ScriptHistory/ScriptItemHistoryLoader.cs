/*
 * Requests backtesting history for a script item. The item's main instrument and each extra
 * backtesting entry get one base request carrying the date range, session, account and flags. That
 * request is cloned once per history type and sent to the data cache's history provider.
 * RequestCreated is raised for each clone before it is sent. The start date is moved back by the
 * lookback days unless the parameter is WholePeriod.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.util;
using Optimization;

namespace ScriptHistory
{
    internal partial class ScriptItemHistoryLoader
    {
        /// <summary>
        /// Stores the item whose dates, parameter and instruments LoadHistory reads.
        /// </summary>
        public ScriptItemHistoryLoader(StrategyItem scriptItem)
        {
            this.scriptItem = scriptItem;
        }

        public void LoadHistory()
        {
            // Only WholePeriod skips the lookback, leaving the range start at StartDate.
            bool noLookback = scriptItem.Parameter == OptimizationParameter.WholePeriod;
            bool ticksOnly = scriptItem.HistoryMode == AppPaths.PlacementInfo.HistoryMode.TicksOnly;
            int lookbackDays = OptimizationParameterHelper.GetLookbackDays(scriptItem.Parameter);
            var queueManager = ApplicationContext.TerminalContext().QueueManager;
            BrokerResponses.HistoryProvider historyProvider = queueManager.DCache.GetDataProvider() as BrokerResponses.HistoryProvider;

            List<ScripItemBackTestingData> items = new List<ScripItemBackTestingData>(scriptItem.BacktestingData);
            // Working on a copy leaves BacktestingData unchanged; the main instrument goes first
            // with its default chart history type, so it is requested first.
            items.Insert(0, new ScripItemBackTestingData() { instrument = scriptItem.Instrument, HistoryType = scriptItem.Instrument.DefaultChartHistoryType });

            for (int i = 0; i < items.Count; i++)
            {
                ScripItemBackTestingData data = items[i];
                // Only entries whose HistoryType is 4 under TicksOnly get type 4 alone; every
                // other entry gets types 1, 1000 and 4, in that order.
                bool onlyTicks = data.HistoryType == 4 & ticksOnly;
                BrokerModels.Instrument instrument = data.instrument;

                List<int> historyTypes;
                if (!onlyTicks)
                {
                    historyTypes = new List<int>();
                    historyTypes.Add(1);
                    historyTypes.Add(1000);
                    historyTypes.Add(4);
                }
                else
                {
                    historyTypes = new List<int>();
                    historyTypes.Add(4);
                }

                // The range is recomputed for each entry because ShiftStartDate changes from by
                // reference.
                DateTime from = scriptItem.StartDate;
                DateTime to = scriptItem.EndDate;
                if (!noLookback)
                {
                    Utils.ShiftStartDate(ref from, to, lookbackDays);
                }

                HistoryRequest baseRequest = new HistoryRequest();
                baseRequest.SetInstrument(instrument);
                baseRequest.FromTicks = from.Ticks;
                baseRequest.SetSession(scriptItem.GetSession());
                baseRequest.ToTicks = to.Ticks;
                baseRequest.SetUseToTicks(true);
                // Falls back to an empty account id when there is no queue manager, connection or
                // account.
                baseRequest.AccountId = queueManager != null && queueManager.GetConnection() != null && queueManager.GetConnection().Account != null ? queueManager.GetConnection().Account.AccountId : "";
                baseRequest.SetFromCache(false);
                baseRequest.SetBacktesting(true);

                foreach (int historyType in historyTypes)
                {
                    // Each clone changes only its own history type, so baseRequest keeps the
                    // shared settings for the next type.
                    HistoryRequest request = new HistoryRequest(baseRequest);
                    request.GetParameters().HistoryType = historyType;
                    RequestCreated?.Invoke(instrument, request);
                    historyProvider.GetHistory(request);
                }
            }
        }
    }
}
