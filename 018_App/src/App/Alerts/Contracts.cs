/*
 * Declares the callback and listener shapes that quote and message traffic goes through. It also
 * declares QuoteController, which answers last-quote, last-trade and level-2 lookups per
 * instrument, adds, removes and replaces script indicator items, and attaches IQuoteListener
 * objects per instrument and subscription flag. The delegates carry either a single QuoteMessage
 * or a name and a Message, and the listener interfaces each take one QuoteMessage.
 */
using Charting3;
using com.TalnoNor.Trading.message;
using Indicators;
using ProjectModel;
using TradeHistory;
using LorbeVik.Cache.Instruments;

namespace App.Alerts
{
    public delegate void QuoteMessageHandler(QuoteMessage message);

    public interface IEntitlementRequest
    {
        bool ResponseEnd { get; }
        bool IsMyMessage { get; set; }
    }

    public delegate void MessageArrivedHandler(string name, Message msg);

    public interface ConnectionBase
    {
        void newMessage(object sender, Message message);
    }

    public interface IQuoteListener
    {
        void newQuote(QuoteMessage message);
    }

    public interface IListenerBase
    {
        void NewDataSourceQuote(QuoteMessage message);
    }

    public interface QuoteController
    {
        string VendorName { get; }
        int ServerTimeZone { get; }
        SpreadBook GetLevel2Cash(InstrumentDescription symbol);
        Quote1Message GetLastQuote(InstrumentDescription symbol);
        /// <summary>
        /// GetLastQuote and GetLastTrade each have two overloads: one takes an
        /// InstrumentDescription, the other a tradable id with a route id.
        /// </summary>
        Quote1Message GetLastQuote(string tradableId, int routeId);
        Quote3Message GetLastTrade(InstrumentDescription symbol);
        Quote3Message GetLastTrade(string tradableId, int routeId);
        int GetHistoryType(InstrumentDescription name);
        IScriptItem AddIndicator(IScriptItem indicator, bool offlineCache, bool refreshInNewThread);
        IScriptItem RemoveIndicator(IScriptItem indicator, bool dispose);
        IScriptItem ReplaceIndicator(IScriptItem indicator, InstrumentDescription symbol, TimeFrameInfo tfInfo, bool offline, bool refreshInNewThread);
        ErrorReporter GetIndicatorModule(string name);
        /// <summary>
        /// The global:: prefix makes Runtime resolve from the root namespace, so a nested Runtime
        /// namespace in scope cannot capture the name.
        /// </summary>
        ErrorReporter GetIndicatorModule(string name, global::Runtime.Shared.ProjectType projType);
        void SubscribeListener(InstrumentDescription instrDescr, IQuoteListener listener, SubscriptionFlags flag, SubscriptionSource source = default(SubscriptionSource));
        void UnsubscribeListener(InstrumentDescription instrDescr, IQuoteListener listener, SubscriptionFlags flag, SubscriptionSource source = default(SubscriptionSource));
    }
}
