using System;

namespace App.Panels
{
    /// <summary>A script file's path under a scripts root folder (the tree's folders are made from it).</summary>
    public static class ScriptPaths
    {
        /// <summary>The path below the root (without a leading separator); a file outside the root keeps its whole path.</summary>
        public static string GetRelativePath(string fileName, string root)
        {
            if (string.IsNullOrEmpty(fileName))
                return string.Empty;
            if (!string.IsNullOrEmpty(root) && fileName.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return fileName.Substring(root.Length).TrimStart('\\', '/');
            return fileName;
        }
    }
}
