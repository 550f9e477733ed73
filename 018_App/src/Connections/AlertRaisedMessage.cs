/*
 * Wraps an App.Alerts.AlertMessage for one account, tagged AlertRaised; the AlertMessage reference
 * is readonly once constructed.
 */
namespace Connections
{
	public class AlertRaisedMessage : TerminalMessage
	{
		public readonly App.Alerts.AlertMessage Message;

		public override MessageType2 Code => MessageType2.AlertRaised;

		public AlertRaisedMessage(string accountId, App.Alerts.AlertMessage alertMessage)
		{
			base.AccountId = accountId;
			Message = alertMessage;
		}
	}
}
