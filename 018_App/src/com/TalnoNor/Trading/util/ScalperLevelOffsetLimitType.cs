namespace com.TalnoNor.Trading.util
{
    using System;

    /// <summary>
    /// Values follow declaration order, so reordering the members changes their meaning.
    /// </summary>
    [Serializable]
    public enum ScalperLevelOffsetLimitType
    {
        Bid,
        Ask,
        Last
    }
}
