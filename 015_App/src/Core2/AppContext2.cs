namespace Core2
{
	/// <summary>
	/// The user-interface context (global::AppContext2) under the name these files use.
	/// </summary>
	public partial class AppContext2 : global::AppContext2
	{
		protected AppContext2()
		{
		}
	}
}
