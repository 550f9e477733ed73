/*
 * Mirrors one debug directory entry of a PE image. Sequential layout keeps the fields in declared
 * order, so the 28 bytes (six ints, two shorts) can be marshalled straight from the raw data.
 */
using System;
using System.Runtime.InteropServices;

namespace DebugSymbols
{
    [StructLayout(LayoutKind.Sequential)]
    public struct DebugDirectory
    {
        public int Characteristics;
        public int TimeDateStamp;
        public short MajorVersion;
        public short MinorVersion;
        public int Type;
        public int SizeOfData;
        public int AddressOfRawData;
        public int PointerToRawData;
    }
}
