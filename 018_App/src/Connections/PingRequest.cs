namespace Connections
{
	/// <summary>
	/// Ping with no payload beyond the base fields.
	/// </summary>
	public class PingRequest : TerminalMessage
	{
		public override MessageType2 Code => MessageType2.Ping;

		public PingRequest()
		{
		}
	}
}
