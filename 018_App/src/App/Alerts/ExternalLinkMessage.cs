/*
 * External link message: id, title, URL, enabled flag, link type and target, each property storing
 * its field as given. The strings start null and IsEnabled starts false until set. LinkId is a
 * long, the same type as RemovedLinkId in the remove message.
 */
using CommonLib;
using CommonLib.ExternalLinks;
using com.TalnoNor.Trading.message;


namespace App.Alerts
{
	public class ExternalLinkMessage : Message
	{
		public ExternalLinkMessage()
		{
			this.Code = CODE_SELVIFEN_EXTERNAL_LINK_MESSAGE;
		}

		private long linkId;
		private string title;
		private string url;
		private bool isEnabled;
		private ExternalLinkType linkType;
		private string target;

		public long LinkId
		{
			get => this.linkId;
			set => this.linkId = value;
		}

		public string Title
		{
			get => this.title;
			set => this.title = value;
		}

		public string Url
		{
			get => this.url;
			set => this.url = value;
		}

		public bool IsEnabled
		{
			get => this.isEnabled;
			set => this.isEnabled = value;
		}

		public ExternalLinkType LinkType
		{
			get => this.linkType;
			set => this.linkType = value;
		}

		public string Target
		{
			get => this.target;
			set => this.target = value;
		}
	}
}
