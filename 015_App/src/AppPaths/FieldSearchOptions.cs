namespace AppPaths
{
	/// <summary>
	/// The search a numeric setting field's editor offers (the settings form wraps the editor in a NumericContainer
	/// with these): type-to-search, asking the server, and keeping a typed value that matches nothing.
	/// </summary>
	public class FieldSearchOptions
	{
		public bool EasySearch { get; set; }
		public bool SearchServer { get; set; }
		public bool AllowWrongValues { get; set; }
	}
}
