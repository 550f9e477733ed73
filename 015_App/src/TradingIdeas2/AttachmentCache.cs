using System.Collections.Concurrent;
using System.IO;

namespace TradingIdeas2
{
    /// <summary>
    /// The idea cards' downloaded attachments and screenshots: the local file each URL was saved to, so a
    /// card (this one or another showing the same idea) opens a file already fetched instead of
    /// downloading it again.
    /// </summary>
    internal static class AttachmentCache
    {
        private static readonly ConcurrentDictionary<string, string> paths = new ConcurrentDictionary<string, string>();

        /// <summary>The local file the URL was saved to; null when it was not downloaded or the file is gone.</summary>
        public static string GetPath(string url)
        {
            string path;
            if (url != null && paths.TryGetValue(url, out path) && File.Exists(path))
            {
                return path;
            }
            return null;
        }

        /// <summary>Remembers the file a download of the URL was saved to.</summary>
        public static void AddPath(string url, string path)
        {
            paths[url] = path;
        }
    }
}
