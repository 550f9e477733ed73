namespace Trading.Core
{
	/// <summary>
	/// The application context (Charting.AppContext) under the name these files use.
	/// </summary>
	public partial class AppContext : AppHost.AppContext
	{
		protected AppContext()
		{
		}
	}
}
