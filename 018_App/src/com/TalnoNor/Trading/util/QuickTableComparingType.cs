using System;
using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Each member names the CLR type that values are compared as.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum QuickTableComparingType
    {
        String = 0,
        Int = 1,
        Double = 2,
        Long = 3,
        DateTime = 4
    }
}
