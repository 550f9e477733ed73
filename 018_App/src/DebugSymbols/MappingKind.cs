/*
 * Degree of a mapping, ordered from none (0) through partial (1) to full (2).
 */
namespace DebugSymbols
{
    public enum MappingKind
    {
        None = 0,
        Partial = 1,
        Full = 2
    }
}
