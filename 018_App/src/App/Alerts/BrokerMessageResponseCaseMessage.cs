/*
 * Message with no fields of its own; only its Code sets it apart from other messages.
 */
using com.TalnoNor.Trading.message;


namespace App.Alerts
{
	public class BrokerMessageResponseCaseMessage : Message
	{
		public BrokerMessageResponseCaseMessage()
		{
			this.Code = CODE_SELVIFEN_BROKER_MESSAGE_RESPONSE_CASE_RESPONSE;
		}
	}
}
