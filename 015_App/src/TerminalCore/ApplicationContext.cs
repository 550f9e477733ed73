namespace TerminalCore
{
	/// <summary>
	/// The application context (Charting.AppContext) under the name these files use.
	/// </summary>
	public class ApplicationContext : Session.AppContext
	{
		protected ApplicationContext()
		{
		}

		public static global::Trading.Core.AppContext TerminalContext()
		{
			return Charting.AppContext.Instance;
		}
	}
}
