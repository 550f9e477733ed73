/*
 * Record of a count, flags, a pointer and a size as public fields.
 */
using System;

namespace Interop
{
    public struct ShellHookData
    {
        public uint Count;

        public uint Flags;

        public IntPtr Pointer;

        public uint Size;
    }
}
