namespace Connections
{
	/// <summary>
	/// Hello message with optional text that starts null.
	/// </summary>
	public class HelloMessage : TerminalMessage
	{
		private string text;

		public HelloMessage()
		{
		}

		public override MessageType2 Code => MessageType2.Hello;

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}
	}
}
