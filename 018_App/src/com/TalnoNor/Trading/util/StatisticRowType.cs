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
        Sell
    }
}
