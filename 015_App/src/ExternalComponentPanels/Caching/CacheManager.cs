namespace ExternalComponentPanels.Caching
{
	/// <summary>
	/// The cached external components (the plug-in assemblies the terminal loads panels from): on the main
	/// window's periodic tick, the component files changed on disk are loaded again, their panels marked for
	/// refresh and the external menus rebuilt (ExternalComponentLoader.RefreshChangedPanels).
	/// </summary>
	public static class CacheManager
	{
		public static void ReloadCachedElements()
		{
			global::Trading.Plugins.ExternalComponentLoader.Instance.RefreshChangedPanels();
		}
	}
}
