namespace fz
{
	/// <summary>
	/// The localization keys of enum values (global::EnumLocalizer) under the name these files use.
	/// </summary>
	public class EnumLocalizer : global::EnumLocalizer
	{
		protected EnumLocalizer()
		{
		}
	}
}
