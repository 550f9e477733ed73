using System.Collections.Generic;
using com.TalnoNor.Trading.cache;

namespace Google.ProtocolBuffers.Messages
{
    /// <summary>
    /// The trading sessions of one market as a message (SessionsContainer.ToMessage): its id and
    /// name, the current session, the intraday margin switch, the sessions and the server's time
    /// zone offset.
    /// </summary>
    public class SessionsContainerMessage
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int CurrentSessionId { get; set; }

        public bool UseIntradayMarginCoef { get; set; }

        public List<TradingSession> Sessions { get; set; }

        public int TimeZoneOffset { get; set; }
    }
}
