namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// The local history type codes an instrument keeps in HistoryType (InstrumentMessage maps the
    /// server's 0, 1, 2 to 1, 4, 1000): 1 is the bid history, 4 the trades history, 1000 the offer
    /// (ask) history.
    /// </summary>
    public static class HistoryTypes
    {
        public const int BID = 1;
        public const int TRADE = 4;
        public const int OFFER = 1000;
    }
}
