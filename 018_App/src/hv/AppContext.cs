namespace hv
{
	/// <summary>
	/// The application context (Charting.AppContext) under the name these files use.
	/// </summary>
	public class AppContext : App.Charting.AppContext
	{
		protected AppContext()
		{
		}
	}
}
