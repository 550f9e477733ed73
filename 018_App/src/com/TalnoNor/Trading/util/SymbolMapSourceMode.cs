/*
 * Flags enum: Quote (1) and History (2) combine to 3, and no member is 0.
 */
using System;
using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    [Obfuscation(ApplyToMembers = true, Exclude = true), Flags]
    public enum SymbolMapSourceMode
    {
        Quote = 1,
        History = 2
    }
}
