/*
 * Abstract base for the algorithm messages, adding a public request id and a title to Message.
 */
using com.TalnoNor.Trading.message;


namespace App.Alerts
{
	public abstract class AlgorithmBaseMessage : Message
	{		
		public long RequestId;
		public string Title;
	}
}
