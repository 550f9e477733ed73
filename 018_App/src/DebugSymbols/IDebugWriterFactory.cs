/*
 * Creates a debug writer for a module, to a named file or a given stream.
 */
using Common.Model;

namespace DebugSymbols
{
    public interface IDebugWriterFactory
    {
        IDebugWriter CreateWriter(DebugModule module, string fileName);
        IDebugWriter CreateWriter(DebugModule module, System.IO.Stream symbolStream);
    }
}
