namespace App.Binding
{
	/// <summary>
	/// The category of settings the settings form shows (a group of its left column or a category button): the
	/// category key its fields carry (their category or section), which is also its name.
	/// </summary>
	public class SettingsScheme
	{
		public SettingsScheme(string category)
		{
			Category = category;
		}

		public string Category { get; private set; }
	}
}
