namespace com.TalnoNor.Trading.controls.element
{
	public partial class LockTradingPanelForStatusBar
	{
		/// <summary>LoadIcons under the name the new status bar calls on a theme change.</summary>
		public void LoadImages()
		{
			LoadIcons();
		}
	}
}
