/*
 * Two-member enum with implicit values: Incremental is 0 (the default) and FullRefresh is 1.
 */
namespace com.TalnoNor.Trading.message
{
    using System;

    [Serializable]
    public enum Level2Update
    {
        Incremental,
        FullRefresh
    }
}
