namespace AppCore
{
	/// <summary>
	/// The application context (Charting.AppContext) under the name these files use.
	/// </summary>
	public class ApplicationContext : TerminalCore.ApplicationContext
	{
		private static string startupWorkspaceFile;

		protected ApplicationContext()
		{
		}

		/// <summary>
		/// The workspace file given on the command line, opened at the start instead of the last one.
		/// </summary>
		public static string StartupWorkspaceFile
		{
			get
			{
				return ApplicationContext.startupWorkspaceFile;
			}
			set
			{
				ApplicationContext.startupWorkspaceFile = value;
			}
		}
	}
}
