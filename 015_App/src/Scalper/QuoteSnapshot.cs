namespace Scalper
{
    /// <summary>
    /// One entry of the scalper's tick history: the best bid and ask when a level-1 quote came in
    /// (ScalperControl.OnQuote1Received keeps the latest ones; TickRenderer draws them as two lines).
    /// </summary>
    public class QuoteSnapshot
    {
        public QuoteSnapshot(double bid, double ask)
        {
            Bid = bid;
            Ask = ask;
        }

        public double Bid { get; }

        public double Ask { get; }
    }
}
