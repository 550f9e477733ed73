namespace RssManagement
{
	/// <summary>
	/// The application context (Charting.AppContext) under the name these files use.
	/// </summary>
	public partial class AppContext : AppCore.ApplicationContext
	{
		protected AppContext()
		{
		}
	}
}
