/*
 * Serializable back-testing outcome; the worker thread is excluded from serialization and is not
 * carried over.
 */
namespace com.TalnoNor.Trading
{
	[System.Serializable]
	public class BackTestingResultInfo
	{
		public bool Success;

		public string ErrorMsg;

		public bool Finished;

		public BackTestingProgressInfo progressInfo;

		[System.NonSerialized]
		public System.Threading.Thread backTestingThread;
	}
}
