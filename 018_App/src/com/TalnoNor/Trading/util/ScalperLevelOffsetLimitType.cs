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
        Last,
        // The scalper's trading models also name the unit of their offsets with this type: ticks from the
        // level, or a percent.
        Ticks,
        Percent
    }
}
