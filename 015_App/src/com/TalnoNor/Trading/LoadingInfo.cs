/*
 * Serializable status: a busy flag and a process ID that may be null.
 */
namespace com.TalnoNor.Trading
{
	[System.Serializable]
	public class LoadingInfo
	{
		public bool IsBusy;

		public int? processID;
	}
}
