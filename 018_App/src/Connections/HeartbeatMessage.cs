namespace Connections
{
	/// <summary>
	/// Heartbeat with no payload beyond the base fields.
	/// </summary>
	public class HeartbeatMessage : TerminalMessage
	{
		public override MessageType2 Code => MessageType2.Heartbeat;

		public HeartbeatMessage()
		{
		}
	}
}
