namespace Reconnection
{
	partial class ReconnectState
	{
		/// <summary>The connection being brought back.</summary>
		public Connections.VendorConnection Connection;
	}
}
