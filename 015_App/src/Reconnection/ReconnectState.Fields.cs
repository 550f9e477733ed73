namespace Reconnection
{
	partial class ReconnectState
	{
		/// <summary>The connection being brought back.</summary>
		public ClientConnection Connection;
	}
}
