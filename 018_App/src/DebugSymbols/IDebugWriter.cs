/*
 * Writes method bodies and symbol tables as debug data; GetDebugHeader returns the directory entry
 * and header bytes through out parameters, with a bool result.
 */
using System;

namespace DebugSymbols
{
    public interface IDebugWriter : IDisposable
    {
        bool GetDebugHeader(out DebugDirectory directory, out byte[] header);
        void Write(MethodBody body);
        void Write(SymbolTable symbols);
    }
}
