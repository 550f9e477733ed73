using System;

namespace Trading.History
{
	public class ReloadHistoryId 
	{
		public long ReloadId;
		public DateTime ReloadTime;

		// The history loader's names of the same answer.
		public long HistoryLoadId { get => ReloadId; set => ReloadId = value; }
		public DateTime HistoryLoadIdTimeStamp { get => ReloadTime; set => ReloadTime = value; }
	}
}
