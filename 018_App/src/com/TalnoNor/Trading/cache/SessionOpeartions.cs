/*
 * Bit flags for session operations, so Open | Modify is 3 and None is 0.
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    [Flags]
    public enum SessionOpeartions
    {
        None = 0,
        Open = 1,
        Modify = 2,
        Cancel = 4
    }
}
