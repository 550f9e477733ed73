/*
 * Credentials message with a login and a token as independent settable strings; both are null
 * until assigned.
 */
namespace Connections
{
	public class CredentialsMessage : TerminalMessage
	{
		private string login;

		private string token;

		public override MessageType2 Code => MessageType2.Credentials;

		public string Login
		{
			get
			{
				return login;
			}
			set
			{
				login = value;
			}
		}

		public string Token
		{
			get
			{
				return token;
			}
			set
			{
				token = value;
			}
		}
	}
}
