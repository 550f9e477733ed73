/*
 * Declares an internal enum numbered 0 to 13 with readable aliases for a strategy's events, one
 * alias per number.
 */
namespace Indicators
{
    internal enum ScriptPriority : int
    {
        Priority0 = 0,
        Priority1 = 1,
        Priority2 = 2,
        Priority3 = 3,
        Priority4 = 4,
        Priority5 = 5,
        Priority6 = 6,
        Priority7 = 7,
        Priority8 = 8,
        Priority9 = 9,
        Priority10 = 10,
        Priority11 = 11,
        Priority12 = 12,
        Priority13 = 13,
        // The strategy's events (CustomColumnFactory.LogEvent handles them in this order).
        Created = Priority0,
        Removed = Priority1,
        Cancel = Priority2,
        Close = Priority3,
        Modify = Priority4,
        Open = Priority5,
        TradeAllowed = Priority6,
        Disabled = Priority7,
        Expired = Priority8,
        Runned = Priority9,
        Paused = Priority10,
        Stopped = Priority11,
        TradeError = Priority12,
        Exception = Priority13,
        /// <summary>
        /// Started is another name for Created and so for Priority0 (0); ToString may print any of
        /// the three, and a switch cannot hold separate Created and Started cases because their
        /// constants are equal.
        /// </summary>
        Started = Created
    }
}
