/*
 * Wraps an App.Alerts.AlertMessage for one account as an AlertChanged message; the wrapped
 * reference is readonly once constructed.
 */
namespace Connections
{
	public class AlertChangedMessage : TerminalMessage
	{
		public readonly App.Alerts.AlertMessage Message;

		public override MessageType2 Code => MessageType2.AlertChanged;

		public AlertChangedMessage(string accountId, App.Alerts.AlertMessage alertMessage)
		{
			base.AccountId = accountId;
			Message = alertMessage;
		}
	}
}
