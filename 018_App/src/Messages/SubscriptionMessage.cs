/*
 * Defines a message that carries a strategy id; its constructor sets message code 101.
 */
using com.TalnoNor.Trading.message;
using TradingIdeas;

namespace Messages
{
    public class SubscriptionMessage : Message
    {
        public long StrategyId;
        public SubscriptionMessage()
        {
            Code = 101;
        }
    }
}
