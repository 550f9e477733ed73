using System;

namespace Trading.History
{
	public class ReloadHistoryId 
	{
		public long ReloadId;
		public DateTime ReloadTime;
	}
}
