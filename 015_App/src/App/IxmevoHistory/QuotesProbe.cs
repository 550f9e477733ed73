using Quote = Charting.QuoteSnapshot;

namespace App.IxmevoHistory
{
    public delegate Quote GetQuote();

    public delegate void Reset();

    public delegate void GetQuoteInBackground(Quote quote);

    /// <summary>
    /// What the back-tester replays a history with: the next quote (null at the end), a rewind to
    /// the start, and the hand-over of each quote to the simulated trade server.
    /// </summary>
    internal class QuotesProbe
    {
        public GetQuote getQuote;

        public Reset reset;

        public GetQuoteInBackground getQuoteInBackground;
    }
}
