/*
 * Declares the numeric codes used by serialization: chunk states, kinds and flags, code page codes
 * and ids, option flags, load modes and record kinds.
 */
using System;

namespace Serialization2
{
    /// <summary>
    /// None is 0, so an unset ChunkState reads as None.
    /// </summary>
    internal enum ChunkState
    {
        None = 0,
        Partial = 1,
        Complete = 2,
    }

    internal enum ChunkKind
    {
        Kind0 = 0,
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
        Kind4 = 4,
        Kind5 = 5,
    }

    internal enum ChunkFlag
    {
        Flag0 = 0,
        Flag1 = 1,
    }

    internal enum CodePage
    {
        Default = 0,
        Code8 = 8,
        Code9 = 9,
        Code11 = 11,
        Code99 = 99,
    }

    internal enum CodePageId
    {
        Id0 = 0,
        Id1 = 1,
        Id26113 = 26113,
        Id26114 = 26114,
        Id26115 = 26115,
        Id26121 = 26121,
        Id26126 = 26126,
        Id26127 = 26127,
        Id26128 = 26128,
        Id26370 = 26370,
        Id26400 = 26400,
        Id26401 = 26401,
        Id26625 = 26625,
        Id65535 = 65535,
    }

    /// <summary>
    /// Option6 is 6, bits 2 and 4 together, and no member has 2 or 4 alone; HasFlag(Option6) is
    /// true only when both bits are set.
    /// </summary>
    [Flags]
    internal enum SerializeOptions
    {
        Option1 = 1,
        Option6 = 6,
        Option8 = 8,
        Option16 = 16,
        Option32 = 32,
        Option64 = 64,
        Option128 = 128,
        Option256 = 256,
        Option512 = 512,
        Option1024 = 1024,
        Option2048 = 2048,
        Option4096 = 4096,
        Option8192 = 8192,
        Option16384 = 16384,
        Option32768 = 32768,
    }

    /// <summary>
    /// Has only two modes, and Mode0 is the default value; this is the type of IStreamArchive.Mode.
    /// </summary>
    internal enum LoadMode
    {
        Mode0 = 0,
        Mode1 = 1,
    }

    /// <summary>
    /// The kinds run from 0 to 19 without gaps, then jump to 99.
    /// </summary>
    internal enum RecordKind
    {
        Record0 = 0,
        Record1 = 1,
        Record2 = 2,
        Record3 = 3,
        Record4 = 4,
        Record5 = 5,
        Record6 = 6,
        Record7 = 7,
        Record8 = 8,
        Record9 = 9,
        Record10 = 10,
        Record11 = 11,
        Record12 = 12,
        Record13 = 13,
        Record14 = 14,
        Record15 = 15,
        Record16 = 16,
        Record17 = 17,
        Record18 = 18,
        Record19 = 19,
        Record99 = 99,
    }
}
