namespace com.TalnoNor.Trading.commons.cache.Algorithm
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum AlgorithmType
    {
        /// <summary>
        /// Value 3 is skipped: HistoricalGainersLosersTop is 4, MostTraded 5, Heatmap 6.
        /// </summary>
        Unknown = -1,        
        HighLow = 0,
        GainersLosers,
        MarketConsensus,
        HistoricalGainersLosersTop = 4,
        MostTraded,
        Heatmap,
        // The panels' names of the same kinds: the gainers/losers list, the historical (multi-range) tops, the
        // heatmap's lists, the high/low list and the most traded instruments.
        Gainers = GainersLosers,
        GainersMultiRange = HistoricalGainersLosersTop,
        HeatMapListId = Heatmap,
        HighLowbyLogic = HighLow,
        SystemMostTradingInstruments = MostTraded
    }
}
