using com.TalnoNor.Trading.message;

namespace App.Messages2
{
    /// <summary>
    /// The trading session state of one contract (protocol code 441): the session status id and
    /// the exchange session's name.
    /// </summary>
    public class ASWMessage : Message
    {
        public string InstrumentId;
        public long TradableId;
        public int MarketState;
        public string Descr;

        public ASWMessage()
        {
            Code = 441;
        }
    }
}
