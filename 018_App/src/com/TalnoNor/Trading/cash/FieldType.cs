/*
 * Serializable quote fields: Bid (0), Ask (1) or LastPrice (2).
 */
using System;

namespace com.TalnoNor.Trading.cash
{
    [Serializable]
    public enum FieldType
    {
        Bid, Ask, LastPrice
    }
}
