namespace App.Charting
{
	/// <summary>
	/// Charting.Localization2 as files inside the App namespaces reach it, where "Charting" names
	/// this namespace.
	/// </summary>
	public class Localization2 : global::Charting.Localization2
	{
		protected Localization2()
		{
		}
	}
}
