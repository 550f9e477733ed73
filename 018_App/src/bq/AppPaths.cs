namespace bq
{
	/// <summary>
	/// The program's folders and files (Charting.AppConfig) under the name these files use.
	/// </summary>
	public class AppPaths : global::Charting.AppConfig
	{
		protected AppPaths()
		{
		}
	}
}
