using System.Collections.Generic;
using Charting3;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;

namespace TradeHistory
{
    /// <summary>
    /// The bar series (chart hosts) of a quote cache entry: trades series (history type 4) in
    /// SecondaryItems, all others in CashItems. A series is made on first request and kept for the
    /// same instrument and time frame.
    /// </summary>
    public class CashItemContainer
    {
        private readonly QuoteCache owner;
        public readonly List<ChartHost> CashItems = new List<ChartHost>();
        public readonly List<ChartHost> SecondaryItems = new List<ChartHost>();

        public CashItemContainer(QuoteCache owner)
        {
            this.owner = owner;
        }

        private List<ChartHost> ListFor(TimeFrameInfo timeFrameInfo)
        {
            return timeFrameInfo.HistoryType == 4 ? SecondaryItems : CashItems;
        }

        /// <summary>
        /// Whether a series of the instrument is kept here.
        /// </summary>
        public bool Contains(InstrumentDescription instrumentDescription)
        {
            lock (CashItems)
            {
                return CashItems.Exists(ci => ci != null && instrumentDescription.Equals(ci.InstrumentDescription))
                    || SecondaryItems.Exists(ci => ci != null && instrumentDescription.Equals(ci.InstrumentDescription));
            }
        }

        /// <summary>
        /// The series of the instrument and time frame; a chart type other than plain bars gets
        /// its own kind of series (renko, kagi, ...), plain bars come straight from the feed.
        /// </summary>
        public ChartHost GetCashItem(InstrumentDescription instrumentDescription, TimeFrameInfo timeFrameInfo)
        {
            List<ChartHost> list = ListFor(timeFrameInfo);
            lock (CashItems)
            {
                foreach (ChartHost item in list)
                {
                    if (item != null && instrumentDescription.Equals(item.InstrumentDescription) && TimeFrameInfo.AreEqual(item.TimeFrame, timeFrameInfo))
                    {
                        return item;
                    }
                }

                ChartHost created;
                if (timeFrameInfo.ChartDataType != ChartDataType.Default)
                {
                    created = ForwardingChart.CreateChartSource(instrumentDescription, owner, timeFrameInfo);
                }
                else
                {
                    IInstrument instrument = owner.vendorCatalog?.Instruments.GetInstrument(instrumentDescription);
                    created = new DirectChartSource(instrumentDescription, instrument, owner, timeFrameInfo);
                }
                list.Add(created);
                QuoteCache.SortCashItems(instrumentDescription, timeFrameInfo, CashItems);
                return created;
            }
        }

        /// <summary>
        /// The series that take quotes of the service: level-1 quotes feed CashItems, trades the
        /// SecondaryItems. Series restricted to the main session get quotes only in it.
        /// </summary>
        public void CollectListeners(int service, List<App.Alerts.IQuoteListener> listeners, SessionPeriod currentSession)
        {
            List<ChartHost> list = service == 1 ? CashItems : SecondaryItems;
            lock (CashItems)
            {
                foreach (ChartHost item in list)
                {
                    if (item is App.Alerts.IQuoteListener listener
                        && (!item.TimeFrame.OnlyMainSession || (currentSession != null && currentSession.DayPeriod == DayPeriods.MAIN)))
                    {
                        listeners.Add(listener);
                    }
                }
            }
        }

        /// <summary>
        /// Empties every series; the series stay and are filled again by the next history load.
        /// </summary>
        public void ResetQuotes()
        {
            lock (CashItems)
            {
                foreach (ChartHost item in CashItems)
                {
                    item?.Clear();
                }
                foreach (ChartHost item in SecondaryItems)
                {
                    item?.Clear();
                }
            }
        }
    }
}
