/*
 * Packages a resubscription request as a processable message. The constructor stores the
 * instrument, service flags, listener, source and handler, and Execute later calls the handler
 * with them, passing the flags as an int.
 */
using LorbeVik.Cache.Instruments;

namespace TradeHistory
{
    internal class InstrumentCommandInvoker : Charting.ProcessableMessage
    {
        private readonly InstrumentDescription instrDescr;
        private readonly ListenerFlags2 service;
        private readonly App.Alerts.IQuoteListener listener;
        private readonly SubscriptionSource source;
        private readonly InstrumentResubscribeHandler commandDelegate;

        public InstrumentCommandInvoker(InstrumentDescription instrDescr, ListenerFlags2 service, App.Alerts.IQuoteListener listener, SubscriptionSource source, InstrumentResubscribeHandler commandDelegate)
        {
            this.instrDescr = instrDescr;
            this.service = service;
            this.listener = listener;
            this.commandDelegate = commandDelegate;
            this.source = source;
        }

        public void Execute()
        {
            // When no handler was given, Execute does nothing.
            commandDelegate?.Invoke(instrDescr, (int)service, listener, source);
        }
    }
}
