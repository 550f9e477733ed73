namespace RssManagement
{
	/// <summary>
	/// A panel the context holds beside the docked ones (AppContext.MainPanel): the main window has it
	/// follow the theme, re-initialize after a new connection and repopulate from a new data cache, as its
	/// docked panels do.
	/// </summary>
	public interface IMainPanel
	{
		void ThemeChanged();

		void Reinitialize();

		void Repopulate();
	}
}
