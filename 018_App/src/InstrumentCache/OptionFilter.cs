/*
 * Chooses which options a query returns: all, calls only or puts only.
 */
namespace InstrumentCache
{
    public enum OptionFilter
    {
        All = 0,
        Calls = 1,
        Puts = 2
    }
}
