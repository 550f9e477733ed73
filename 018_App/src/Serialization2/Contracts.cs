/*
 * Declares the serialization contracts: tagged binary chunks and their factory, lookups of archive
 * entries by file or directory name, status callbacks, and sources that open or wrap streams for
 * an archive.
 */
using System.IO;
using Trading.Internal.Events;

namespace Serialization2
{
    internal interface IBinaryChunk
    {
        short Tag { get; }
        /// <summary>
        /// Takes a slice of data given by offset and count, the same arguments CreateChunk
        /// receives.
        /// </summary>
        void SetData(byte[] data, int offset, int count);
        byte[] GetData();
    }

    internal interface IChunkFactory
    {
        IBinaryChunk CreateChunk(short tag, byte[] data, int offset, int count);
    }

    internal interface IFileResolver
    {
        ArchiveEntry FindFile(string fileName);
        /// <summary>
        /// The InSource variants add a useFileSystem flag that the plain lookups lack.
        /// </summary>
        ArchiveEntry FindFileInSource(string fileName, bool useFileSystem);
        ArchiveEntry FindDirectory(string directoryName);
        ArchiveEntry FindDirectoryInSource(string directoryName, bool useFileSystem);
        IInternalNameResolver Source { get; set; }
    }

    internal delegate void ChunkStatusHandler(OperationStatus status, string message);

    internal interface IStreamSource
    {
        Stream OpenStream();
    }

    internal interface IEntryStreamSource
    {
        Stream OpenEntryStream(ArchiveEntry entry, string name);
    }

    internal interface IStreamArchive
    {
        LoadMode Mode { get; }
        Stream OpenReadStream();
        Stream OpenWriteStream();
        Stream WrapReadStream(Stream stream);
        Stream WrapWriteStream(Stream stream);
        void Flush();
    }
}
