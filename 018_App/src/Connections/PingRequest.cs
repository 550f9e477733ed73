namespace Connections
{
	/// <summary>
	/// Ping with no payload beyond the base fields.
	/// The vendor stream that sends it writes the last measured round trip into it (SetPing),
	/// which the status bar then reads.
	/// </summary>
	public class PingRequest : TerminalMessage
	{
		private double ping;

		public override MessageType2 Code => MessageType2.Ping;

		public PingRequest()
		{
		}

		public void SetPing(double milliseconds)
		{
			ping = milliseconds;
		}

		public double GetPing()
		{
			return ping;
		}

		public double GetPingTime()
		{
			return GetPing();
		}
	}
}
