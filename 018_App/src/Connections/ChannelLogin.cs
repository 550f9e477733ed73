/*
 * ChannelLogin message with settable UserName and Password strings and a MessageReadStatus
 * Session.
 */
namespace Connections
{
	public class ChannelLogin : TerminalMessage
	{
		private MessageReadStatus session;

		private string userName;

		private string password;

		public override MessageType2 Code => MessageType2.ChannelLogin;

		/// <summary>
		/// Internal, so code outside this assembly can neither read nor set it.
		/// </summary>
		internal MessageReadStatus Session
		{
			get
			{
				return session;
			}
			set
			{
				session = value;
			}
		}

		public string UserName
		{
			get
			{
				return userName;
			}
			set
			{
				userName = value;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		public ChannelLogin()
		{
		}
	}
}
