/*
 * Implements IFileSystem by passing each call straight to the matching System.IO.File method, so
 * paths and exceptions are those of the file system itself.
 */
using System.IO;

namespace App.Storage
{
    class FileStorage : IFileSystem
    {
        public void DeleteFile(string path)
        {
            File.Delete(path);
        }
        public bool FileExists(string path)
        {
            return File.Exists(path);
        }
        public byte[] ReadBytes(string path)
        {
            return File.ReadAllBytes(path);
        }
        public void WriteBytes(string path, byte[] bytes)
        {
            File.WriteAllBytes(path, bytes);
        }
    }
}
