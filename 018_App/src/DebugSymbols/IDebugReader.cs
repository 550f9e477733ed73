/*
 * Reads debug data into method bodies and symbol tables. Method offsets are mapped through an
 * OffsetMapper, and ProcessDebugHeader reports by its bool whether a directory entry is taken.
 */
using System;

namespace DebugSymbols
{
    public interface IDebugReader : IDisposable
    {
        bool ProcessDebugHeader(DebugDirectory directory, byte[] header);
        void Read(MethodBody body, OffsetMapper mapper);
        void Read(SymbolTable symbols);
    }
}
