using com.TalnoNor.Trading.message;

namespace Scalper
{
    /// <summary>
    /// One entry of the scalper's trade tape: the trade as received and the side that started it
    /// (ScalperControl.OnQuote3Received keeps the latest ones; the time and sales strip draws them).
    /// </summary>
    public class Quote3Record
    {
        public Quote3Record(Quote3Message trade, AggressorSide side)
        {
            Trade = trade;
            Side = side;
        }

        public Quote3Message Trade { get; }

        public AggressorSide Side { get; }
    }
}
