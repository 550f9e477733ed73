namespace com.TalnoNor.Trading.controls.element
{
	public partial class LockTradingPanelForStatusBar
	{
		/// <summary>The lock icons are taken from the new theme (the bar's theme change).</summary>
		public void ApplyTheme()
		{
			LoadIcons();
		}
	}
}
