using System.Collections.Generic;

namespace History
{
	public interface ISessionProvider
	{
		int SessionCount
		{
			get;
		}

		/// <summary>
		/// Takes an int service and an onlyMainSession switch and returns a List.
		/// </summary>
		List<hk.PriceBar> GetSessions(int service, bool onlyMainSession);
	}
}
