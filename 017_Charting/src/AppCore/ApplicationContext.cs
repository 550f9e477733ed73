namespace Charting
{
	public partial class AppContext
	{
		private static string startupWorkspaceFile;

		/// <summary>
		/// The workspace file given on the command line, opened at the start instead of the last one.
		/// </summary>
		public static string StartupWorkspaceFile
		{
			get
			{
				return AppContext.startupWorkspaceFile;
			}
			set
			{
				AppContext.startupWorkspaceFile = value;
			}
		}
	}
}
