/*
 * Serializable kinds of commission entry: by symbol (0), by instrument type (1), default (2).
 */
using System;

namespace com.TalnoNor.Trading.cache.Comissions
{
    [Serializable]
    public enum CommissionAddType
    {
        Symbol, InstrumentType, Default
    }
}
