namespace com.TalnoNor.Trading.util
{
    using System;

    /// <summary>
    /// Total is 0. Values follow declaration order.
    /// </summary>
    [Serializable]
    public enum StatisticRowType
    {
        Total,
        Buy,
        Sell,
        // The optimizer's name of the row of all trades.
        All = Total
    }
}
