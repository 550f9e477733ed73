using System.Collections.Generic;
using FileWatcher = TalnoNor.Workspaces.FileWatcher;

namespace OrderEntry
{
	/// <summary>The layout store's reading of the watched folder.</summary>
	internal static class LayoutFolderWatcherExtensions
	{
		/// <summary>The layout files in the watched folder (their full paths).</summary>
		public static List<string> GetFiles(this FileWatcher watcher) => watcher.GetFilePaths();
	}
}
