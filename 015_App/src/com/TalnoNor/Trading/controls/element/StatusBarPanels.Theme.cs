namespace com.TalnoNor.Trading.controls.element
{
	public partial class LockTradingPanelForStatusBar
	{
	}
}
