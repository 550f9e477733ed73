namespace AccountPerformanceUi
{
    partial class AccountPerformanceChartControl
    {
        /// <summary>
        /// One slice of the trades-population chart: how many trades an instrument has, and its
        /// symbol split into the base part (the slice label when unique) and the quoted part.
        /// </summary>
        private partial class SymbolStats
        {
            public int TradeCount;

            public string InstrumentKey;

            public string InstrumentDisplay;
        }
    }
}
