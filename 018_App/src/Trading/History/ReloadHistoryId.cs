using System;

namespace Trading.History
{
	public class ReloadHistoryId 
	{
		public long ReloadId;
		public DateTime ReloadTime;

		// The history loader's names of the same answer.
	}
}
