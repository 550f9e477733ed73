using System.Collections.Generic;

namespace Charting
{
	/// <summary>The server's other objects the performance panel lists beside the accounts: no liquidity pools come from this server.</summary>
	public class ServerObjectsCache
	{
		public List<object> GetLiquidityPools() => new List<object>();
	}

	public partial class UserSession
	{
		/// <summary>The session may send a request now: it has a connection.</summary>
		public bool IsRequestAllowed() => this.DCache != null;

		public ServerObjectsCache GetServerObjectsCache() => new ServerObjectsCache();
	}
}
