/*
 * Chooses default (0, the type's default) or compressed (1) writing.
 */
namespace DebugSymbols
{
    public enum WriteMode
    {
        Default = 0,
        Compressed = 1
    }
}
