namespace com.TalnoNor.Trading.controls.element
{
	public partial class LockTradingPanelForStatusBar
	{
		/// <summary>The state of the session's first connection, as last reported (Disconnected until one is).</summary>
		private BrokerResponses.ConnectionState _connectionState;

		/// <summary>A blank 16 x 16 placeholder for a lock icon the theme does not have.</summary>
		private static readonly System.Drawing.Bitmap BlankIcon = new System.Drawing.Bitmap(16, 16);

		private static System.Drawing.Image OrBlank(System.Drawing.Image image)
		{
			return image ?? BlankIcon;
		}
	}
}
