namespace com.TalnoNor.Trading.controls.element
{
	public partial class LockTradingPanelForStatusBar
	{
		/// <summary>The state of the session's first connection, as last reported (Disconnected until one is).</summary>
		private BrokerResponses.ConnectionState _connectionState;
	}
}
