using System.Collections.Generic;
using com.TalnoNor.Trading.commons.messages;

namespace VendorMessaging
{
	/// <summary>
	/// App.Messages.InformationMessage under the name the inactivity monitor uses; SetContents
	/// replaces its contents.
	/// </summary>
	public class InformationMessage : App.Messages.InformationMessage
	{
		public InformationMessage(App.Messages.ContentRequestKind kind) : base(kind)
		{
		}
	}
}
