/*
 * Serializable bar price kinds coded 0 (Open) to 6 (Weihgted).
 */
using System;

namespace com.TalnoNor.Trading.cash
{
    [Serializable]
    public enum PriceType
    {
        Open, Close, High, Low, Medium, Typical, Weihgted
    }
}
