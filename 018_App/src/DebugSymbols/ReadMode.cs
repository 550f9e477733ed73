/*
 * Chooses default (0, the type's default) or extended (1) reading.
 */
namespace DebugSymbols
{
    public enum ReadMode
    {
        Default = 0,
        Extended = 1
    }
}
