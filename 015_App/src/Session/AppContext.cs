namespace Session
{
	/// <summary>
	/// The application context (Charting.AppContext) under the name these files use.
	/// </summary>
	public class AppContext : global::AppContext2.AppContext
	{
		protected AppContext()
		{
		}
	}
}
