
/*
 * Holds a priority comparer that puts related instrument types ahead of others. It also holds a
 * per-instrument quote state that feeds each quote to both a Level1 calculator and a day-bar
 * tracker. NewDataSourceQuote is the single entry point for quotes; the text getters then read
 * whichever of the two objects holds that value. SetDayBarUpdateMode switches both objects into
 * the same mode together.
 */
namespace Trading.Orders
{
    /// <summary>
    /// Orders items by Priority. Equal values tie, and -1 sorts first. Next, a type whose id list
    /// from InstrumentTypeCache contains the other sorts before it; otherwise plain numeric order
    /// applies. Example: x=5 and y=3, with 3 in the ids for 5, gives -1, so 5 comes first; without
    /// that link, 3 comes first.
    /// </summary>
    internal class DependencyComparer<T> : System.Collections.Generic.IComparer<T>, System.IDisposable where T : IPrioritized
    {
        public DependencyComparer(DataCache2 dc)
        {
            _dataCache = dc;
        }
        public int Compare(T x, T y)
        {
            var xIns = x.Priority;
            var yIns = y.Priority;

            if (xIns == yIns)
                return 0;

            if (xIns == -1)
                return -1;

            if (yIns == -1)
                return 1;

            if (_dataCache != null)
            {
                var lXCrsInstrIds = _dataCache.InstrumentTypeCache.GetInstrumentTypeIds(xIns);

                if (lXCrsInstrIds.Contains(yIns))
                    return -1;

                lXCrsInstrIds.Clear();
                lXCrsInstrIds = _dataCache.InstrumentTypeCache.GetInstrumentTypeIds(yIns);
                if (lXCrsInstrIds.Contains(xIns))
                    return 1;
            }


            return xIns.CompareTo(yIns);
        }

        DataCache2 _dataCache;
        /// <summary>
        /// After Dispose the cache reference is gone, so later comparisons skip the type-id check
        /// and use only the -1 rule and numeric order.
        /// </summary>
        public void Dispose()
        {
            _dataCache = null;
        }
    }
    public class InstrumentQuoteState2 : App.Alerts.IListenerBase
    {
        readonly com.TalnoNor.Trading.cache.Level1Calculator _level1Calculator;
        readonly InstrumentQuoteState3 _dayBarTracker;
        public com.TalnoNor.Trading.cache.Level1Calculator Level1
        {
            get { return _level1Calculator; }
        }

        public InstrumentQuoteState3 DayBarTracker
        {
            get { return _dayBarTracker; }
        }
        public InstrumentQuoteState2(Trading.Orders.IInstrument instrument)
        {
            _level1Calculator = new com.TalnoNor.Trading.cache.Level1Calculator(instrument);
            _dayBarTracker = new InstrumentQuoteState3(instrument);
        }
        public void NewDataSourceQuote(com.TalnoNor.Trading.message.QuoteMessage message)
        {
            _level1Calculator.NewQuote(message);
            _dayBarTracker.Update(message);
        }


        public string GetLastPrice()
        {
            return _level1Calculator.strLastPrice(null);
        }
        public string GetLastSize()
        {
            // Size getters pass TradeApplication's Session.IsEnabled flag to the calculator, while
            // price getters pass null.
            return _level1Calculator.strLastSize(TradeHistory.TradeApplication.Instance.Session.IsEnabled);
        }



        /// <summary>
        /// The day high, low and close texts come from the day-bar tracker's GetLastVenue,
        /// GetBidVenue and GetAskVenue, not from the Level1 calculator.
        /// </summary>
        public string GetDayHighText()
        {
            return _dayBarTracker.GetLastVenue();
        }

        public string GetBidText()
        {
            // The numeric bid that strBid also returns is discarded; only the text is used.
            double dummy;
            return _level1Calculator.strBid(null, out dummy);
        }
        public string GetBidSizeText()
        {
            return _level1Calculator.strBidSize(TradeHistory.TradeApplication.Instance.Session.IsEnabled);
        }
        public string GetDayLowText()
        {
            return _dayBarTracker.GetBidVenue();
        }

        public string GetAskText()
        {
            double dummy;
            return _level1Calculator.strAsk(null, out dummy);
        }
        public string GetAskSizeText()
        {
            return _level1Calculator.strAskSize(TradeHistory.TradeApplication.Instance.Session.IsEnabled);
        }
        public string GetDayCloseText()
        {
            return _dayBarTracker.GetAskVenue();
        }


        public com.TalnoNor.Trading.message.Quote1Message GetLastQuote1Message()
        {
            return _level1Calculator.LastQuote1Message;
        }

        public System.Collections.Generic.List<com.TalnoNor.Trading.message.InstrumentDayBarMessage> GetDayBarMessages()
        {
            return _dayBarTracker.BuildDayBars();
        }

        public bool HasDayBarUpdates()
        {
            // Reports updates only when the tracker's day statistics give a maximum DayBars delay
            // above zero.
            return _dayBarTracker.DayStats.GetMaxDelay(TradeHistory.SubscriptionFlags.DayBars) > 0;
        }

        public void SetDayBarUpdateMode(bool instrumentDayBarMessageUpdateMode)
        {
            _level1Calculator.InstrumentDayBarMessageUpdateMode = instrumentDayBarMessageUpdateMode;
            _dayBarTracker.IsFrozen = instrumentDayBarMessageUpdateMode;
        }
    }
}
