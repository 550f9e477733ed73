namespace AppHost
{
	/// <summary>
	/// The application context (Charting.AppContext) under the name the chart gives it; it is the
	/// last class of the line of its names, so the one instance is accepted wherever any of them is
	/// expected.
	/// </summary>
	public class AppContext : RssManagement.AppContext
	{
		protected AppContext()
		{
		}
	}
}
