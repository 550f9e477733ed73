/*
 * Message carrying, beside its Code, only the long id of an external link to remove.
 */
using com.TalnoNor.Trading.message;


namespace App.Alerts
{
	public class ExternalLinkRemoveMessage : Message
	{
		private long removedLinkId;

		public ExternalLinkRemoveMessage()
		{
			this.Code = CODE_SELVIFEN_EXTERNAL_LINK_REMOVE_MESSAGE;
		}

		public long RemovedLinkId
		{
			get => this.removedLinkId;
			set => this.removedLinkId = value;
		}
	}
}
