/*
 * Comparison kinds numbered 0 to 8 with no gaps; Less is 0, so default(ComparingSymbols) is Less.
 */
using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum ComparingSymbols
    {
        Less = 0,
        LessOrEqual = 1,
        More = 2,
        MoreOrEqual = 3,
        Equal = 4,
        NotEqual = 5,
        Contains = 6,
        NotContains = 7,
        // A value between two bounds.
        Between = 8,
    }
}
