/*
 * ValidationFailed message with settable RequestId2, Reason and Detail strings, plus a
 * ValidationRule, a System.ComponentModel CancelEventArgs and a ProxySettings exposed as Context.
 */
using System.ComponentModel;
using Charting;
using Charting2;

namespace Connections
{
	public class ValidationFailedMessage : TerminalMessage
	{
		private string requestId2;

		private string reason;

		private string detail;

		private ValidationRule validationRule;

		/// <summary>
		/// CancelEventArgs exposes a settable Cancel flag, so any holder of this reference can
		/// change it, and everyone sharing the same instance sees the change.
		/// </summary>
		private CancelEventArgs cancelArgs;

		private ProxySettings context;

		public override MessageType2 Code => MessageType2.ValidationFailed;

		public string RequestId2
		{
			get
			{
				return requestId2;
			}
			set
			{
				requestId2 = value;
			}
		}

		public string Reason
		{
			get
			{
				return reason;
			}
			set
			{
				reason = value;
			}
		}

		public string Detail
		{
			get
			{
				return detail;
			}
			set
			{
				detail = value;
			}
		}

		public ValidationRule ValidationRule
		{
			get
			{
				return validationRule;
			}
			set
			{
				validationRule = value;
			}
		}

		public CancelEventArgs CancelArgs
		{
			get
			{
				return cancelArgs;
			}
			set
			{
				cancelArgs = value;
			}
		}

		public ProxySettings Context
		{
			get
			{
				return context;
			}
			set
			{
				context = value;
			}
		}
	}
}
