/*
 * Serializable parts of a trading day, coded 0 (PRE_OPEN) to 4 (AFTER_MARKET).
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum DayPeriods
    {
        PRE_OPEN,
        MAIN,
        POST_CLOSE,
        BEFORE_MARKET,
        AFTER_MARKET
    }
}
