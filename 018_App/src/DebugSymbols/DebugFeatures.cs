/*
 * Features are distinct bits (1, 2, 4), so Lines | Symbols gives 3 and None is 0.
 */
namespace DebugSymbols
{
    public enum DebugFeatures
    {
        None = 0,
        Lines = 1,
        Symbols = 2,
        Types = 4
    }
}
