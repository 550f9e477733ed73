/*
 * Immutable pairing of an instrument with a service id and a subscription source. The constructor
 * fixes all three values, and the source defaults to SubscriptionSource.Default when omitted.
 */
using LorbeVik.Cache.Instruments;
using TradeHistory;

namespace App.Messages
{
    public class SubscribeItem
    {
        private readonly InstrumentDescription instrument;
        private readonly int serviceId;
        private readonly SubscriptionSource source;

        public InstrumentDescription Instrument => instrument;
        public int ServiceId => serviceId;
        public SubscriptionSource Source => source;

        public SubscribeItem(InstrumentDescription instrumentDescription, int service, SubscriptionSource source = SubscriptionSource.Default)
        {
            instrument = instrumentDescription;
            serviceId = service;
            this.source = source;
        }
    }
}
