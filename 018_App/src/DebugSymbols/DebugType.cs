/*
 * Codes 0 to 12 for the kinds of data a PE debug directory entry can describe; Unknown is 0 and
 * the default.
 */
using System;

namespace DebugSymbols
{
    public enum DebugType
    {
        Unknown = 0,
        Coff = 1,
        CodeView = 2,
        Fpo = 3,
        Misc = 4,
        Exception = 5,
        Fixup = 6,
        OmapToSource = 7,
        OmapFromSource = 8,
        Borland = 9,
        Reserved = 10,
        Clsid = 11,
        VcFeature = 12
    }
}
