/*
 * Kinds of calendar day: NOT_WORKING (0, the default), SHORTED (1) or WORKING (2).
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public enum DayType
    {
        NOT_WORKING,
        SHORTED,
        WORKING
    }
}
