/*
 * A serializable command message for the script agent. It carries a string command code, an
 * optional payload, a reply channel name and a process-wide increasing ID. A reply reuses the
 * request's ID and reply channel so the sender can pair the two.
 */
namespace com.TalnoNor.Trading
{
	[System.Serializable]
	public class EvoCodeScriptAgentMessage
	{
		/// <summary>
		/// Shared by every message in the process and only changed through Interlocked.
		/// </summary>
		private static long staticID;

		public const string GET_LOADING_INFO = "GET_LOADING_INFO";

		public const string RESPONCE = "RESPONCE";

		public const string BACKTESTING_TASK = "BACKTESTING_TASK";

		public const string GET_BACKTESTING_RESULT = "GET_BACKTESTING_RESULT";

		public const string STOP_BACKTESTING = "STOP_BACKTESTING";

		public const string NOTIFY_EVO_CODE_CLOSING = "NOTIFY_EVO_CODE_CLOSING";

		public const string STRATEGY_PRINT = "STRATEGY_PRINT";

		public const string STRATEGY_CLOSE_POSITION_MESSAGE = "STRATEGY_CLOSE_POSITION_MESSAGE";

		public const string STRATEGY_CLOSED_POSITION = "STRATEGY_CLOSED_POSITION";

		public const string STRATEGY_TRADE_MESSAGE = "STRATEGY_TRADE_MESSAGE";

		public const string STRATEGY_OPEN_ORDER_MESSAGE = "STRATEGY_OPEN_ORDER_MESSAGE";

		public const string STRATEGY_ORDER_BOOK_MESSAGE = "STRATEGY_ORDER_BOOK_MESSAGE";

		public const string STRATEGY_OPEN_POSITION_MESSAGE = "STRATEGY_OPEN_POSITION_MESSAGE";

		public const string EVO_CODE_SCRIPT_AGENT_PING_MESSAGE = "EVO_CODE_SCRIPT_AGENT_PING_MESSAGE";

		public const string SET_PROGRESS_MESSAGE = "SET_PROGRESS_MESSAGE";

		public const string CLOSE_BACKTESTER_PANEL_MESSAGE = "CLOSE_BACKTESTER_PANEL_MESSAGE";

		public const string RESTART_BACKTESTING_MESSAGE = "RESTART_BACKTESTING_MESSAGE";

		public const string STRATEGY_QUOTE_MESSAGE = "STRATEGY_QUOTE_MESSAGE";

		public const string STRATEGY_QUOTE_RESPONSE_MESSAGE = "STRATEGY_QUOTE_RESPONSE_MESSAGE";

		public const string STRATEGY_CANCEL_ORDER_MESSAGE = "STRATEGY_CANCEL_ORDER_MESSAGE";

		public const string CHANGE_INPUT_PARAMETERS_MESSAGE = "INPUT_PARAMETERS_MESSAGE";

		public const string SEND_OPTIMIZE_RESULT = "SEND_OPTIMIZE_RESULT";

		public const string OPTIMIZE_COMPLETE = "OPTIMIZE_COMPLETE";

		public const string DATACACHE_TASK_PREFIX = "DATACACHE_TASK_PREFIX_";

		public const string DATACACHE_COMPLETE = "DATACACHE_COMPLETE";

		/// <summary>
		/// A value of -1 is the default when the caller gives no handle.
		/// </summary>
		public int FilterHandleID = -1;

		public long MessageId;

		public string Command;

		public object Data;

		public string ResponceChannelName;

		public EvoCodeScriptAgentMessage(string command, string responceChannel, object data = null, int filterHandleID = -1)
		{
			// The increment is atomic, so concurrent constructors get distinct IDs; the first
			// message gets 1.
			MessageId = System.Threading.Interlocked.Increment(ref staticID);
			Command = command;
			Data = data;
			ResponceChannelName = responceChannel;
			FilterHandleID = filterHandleID;
			// A null payload is allowed. Only the payload's own type is checked for the
			// serializable flag, and a failure throws before the object reaches the caller.
			if (data != null && !data.GetType().IsSerializable)
			{
				throw new System.ArgumentException("Data object must be serializable.", "data");
			}
		}

		/// <summary>
		/// The constructor still consumes a new ID, which the initializer then overwrites with the
		/// request's ID. The reply goes to the request's reply channel.
		/// </summary>
		public static EvoCodeScriptAgentMessage CreateResponceMessage(EvoCodeScriptAgentMessage inputMessage, object responce)
		{
			return new EvoCodeScriptAgentMessage(RESPONCE, inputMessage.ResponceChannelName, responce)
			{
				MessageId = inputMessage.MessageId
			};
		}
	}
}
