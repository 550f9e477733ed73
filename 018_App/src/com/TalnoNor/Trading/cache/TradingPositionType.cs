using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum TradingPositionType
    {
        MultyPosition,
        OnePosition,
        MultyPositionPerSide,
        NotPositionByFIFO,

        /// <summary>The position strip's names: one net position, or several (hedged) positions.</summary>
        Netting = OnePosition,
        Hedging = MultyPosition
    }
}
