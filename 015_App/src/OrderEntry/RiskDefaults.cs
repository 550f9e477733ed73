namespace OrderEntry
{
	/// <summary>
	/// The order entry's risk defaults as the user's settings store them ("OERiskDefaultValues"): the main window hands
	/// the stored text over when the settings are loaded, and it is kept here for the entries.
	/// </summary>
	public static class RiskDefaults
	{
		public static string Values { get; set; }
	}
}
