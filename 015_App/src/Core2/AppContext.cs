namespace Core2
{
	/// <summary>
	/// The application context (Charting.AppContext) under the name these files use.
	/// </summary>
	public class AppContext : hv.AppContext
	{
		protected AppContext()
		{
		}
	}
}
