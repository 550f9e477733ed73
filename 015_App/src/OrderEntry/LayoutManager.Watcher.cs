using FileWatcher = TalnoNor.Workspaces.FileWatcher;

namespace OrderEntry
{
	/// <summary>The layout store's watcher of its layouts folder (made again for the current theme's folder on each Instance read).</summary>
	public partial class LayoutStore
	{
		private static FileWatcher directoryWatcher;
	}
}
