namespace com.TalnoNor.Trading.controls.element
{
	public partial class LockTradingPanelForStatusBar
	{
		/// <summary>The lock icons are taken from the new theme (the bar's theme change).</summary>
		public void ApplyTheme()
		{
			LoadIcons();
		}

		/// <summary>LoadIcons under the name the new status bar calls on a theme change.</summary>
		public void LoadImages()
		{
			LoadIcons();
		}
	}
}
