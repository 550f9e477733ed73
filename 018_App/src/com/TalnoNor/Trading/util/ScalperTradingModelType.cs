/*
 * Implicitly numbered: Market is 0 (the default), Limit 1 and PutOverVolume 2.
 */
namespace com.TalnoNor.Trading.util
{
    using System;

    [Serializable]
    public enum ScalperTradingModelType
    {
        Market,
        Limit,
        PutOverVolume
    }
}
