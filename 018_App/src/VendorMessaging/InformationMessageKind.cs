namespace VendorMessaging
{
	/// <summary>
	/// The kinds of an information message (App.Messages.ContentRequestKind) under the name the
	/// inactivity monitor uses.
	/// </summary>
	public static class InformationMessageKind
	{
		public const App.Messages.ContentRequestKind Notification = App.Messages.ContentRequestKind.Notification;
	}
}
