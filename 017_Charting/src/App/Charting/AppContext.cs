namespace App.Charting
{
	/// <summary>
	/// The application context (Charting.AppContext) as files inside the App namespaces reach it,
	/// where "Charting" names this namespace.
	/// </summary>
	public class AppContext : global::Charting.AppContext
	{
		protected AppContext()
		{
		}
	}
}
