/*
 * Packs an account id, an alert id and an AlertCommand into an AlertCancel message; AlertId and
 * Command are readonly, so only the constructor sets them.
 */
using com.TalnoNor.Trading.Alerts;

namespace Connections
{
	public class AlertCancelCommand : TerminalMessage
	{
		public readonly long AlertId;

		public readonly AlertCommand Command;

		public override MessageType2 Code => MessageType2.AlertCancel;

		public AlertCancelCommand(string accountId, long alertId, AlertCommand command)
		{
			base.AccountId = accountId;
			AlertId = alertId;
			Command = command;
		}
	}
}
