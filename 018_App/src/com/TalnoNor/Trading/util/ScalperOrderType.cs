/*
 * Order side with implicit values: None is 0 (the default), Buy 1 and Sell 2.
 */
namespace com.TalnoNor.Trading.util
{
    using System;

    [Serializable]
    public enum ScalperOrderType
    {
        None,
        Buy,
        Sell
    }
}
