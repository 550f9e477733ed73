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
	}
}
