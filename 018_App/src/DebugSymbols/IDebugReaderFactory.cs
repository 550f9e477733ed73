/*
 * Creates a debug reader for a module, from a symbol file name or an open stream.
 */
using Common.Model;

namespace DebugSymbols
{
    public interface IDebugReaderFactory
    {
        IDebugReader CreateReader(DebugModule module, string fileName);
        IDebugReader CreateReader(DebugModule module, System.IO.Stream symbolStream);
    }
}
