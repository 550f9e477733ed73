using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum TradingPositionType
    {
        MultyPosition,
        OnePosition,
        MultyPositionPerSide,
        NotPositionByFIFO
    }
}
