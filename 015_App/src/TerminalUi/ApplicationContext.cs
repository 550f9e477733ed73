namespace TerminalUi
{
	/// <summary>
	/// The application context under the name the alert screens use (the same as TerminalCore.ApplicationContext:
	/// Charting.AppContext, TerminalContext() giving the running instance).
	/// </summary>
	public class ApplicationContext : TerminalCore.ApplicationContext
	{
		protected ApplicationContext()
		{
		}
	}
}
