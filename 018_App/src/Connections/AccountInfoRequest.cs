/*
 * Carries account details as four independent string fields on a TerminalMessage whose Code is
 * always MessageType2.AccountInfo. Nothing is validated or defaulted, so any field left unset
 * reads as null.
 */
namespace Connections
{
	public class AccountInfoRequest : TerminalMessage
	{
		private string code13;

		private string name;

		private string email;

		private string phone;

		public override MessageType2 Code => MessageType2.AccountInfo;

		public string Code13
		{
			get
			{
				return code13;
			}
			set
			{
				code13 = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Email
		{
			get
			{
				return email;
			}
			set
			{
				email = value;
			}
		}

		public string Phone
		{
			get
			{
				return phone;
			}
			set
			{
				phone = value;
			}
		}
	}
}
