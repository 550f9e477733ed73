using Charting;

namespace AppPaths
{
	/// <summary>
	/// The program's folders (Charting.AppConfig) under the name these files use, with the folders
	/// they ask for by method.
	/// </summary>
	public class AppPaths : AppConfig
	{
		protected AppPaths()
		{
		}

		/// <summary>
		/// The broker's default settings (branddef\program.ini beside the program) the settings form
		/// resets to; null when the broker ships none.
		/// </summary>
		public static string GetDefaultPropertiesPath()
		{
			return AppConfig.BrandDefProgramIniPath;
		}

		public static string GetWorkspaceFolder()
		{
			return AppConfig.CurrentWorkspaceFolder;
		}

		/// <summary>
		/// Where external components (plug-in panels) are put.
		/// </summary>
		public static string GetExtPanelsFolder()
		{
			return AppConfig.MyPlugInsFolder;
		}

		public static string GetUserLayoutsPath()
		{
			return AppConfig.LayoutsFolder;
		}

		public static string GetDefaultLayoutsPath()
		{
			return Localization2.DefaultWorkspacesPath;
		}

		public static string GetBaseDirectory()
		{
			return AppConfig.ApplicationFolder;
		}

		public static void CreateDirectory(string folder)
		{
			AppConfig.EnsureDirectory(folder);
		}
	}
}
