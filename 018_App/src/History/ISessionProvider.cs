/*
 * Returns sessions as BaseInterval lists, optionally for the main session only.
 */
using System.Collections.Generic;

namespace History
{
	public interface ISessionProvider
	{
		int SessionCount
		{
			get;
		}

		List<Charting3.BaseInterval> GetSessions(int service, bool onlyMainSession);
	}
}
