namespace TerminalUi
{
	/// <summary>
	/// The context's session settings under the name the alert list hands its rows (Provider = GetSettings()).
	/// </summary>
	public static class ApplicationContextNames
	{
		extension(global::Trading.Core.AppContext context)
		{
			public global::Session.SessionSettings Provider => context.GetSettings();
		}
	}
}
