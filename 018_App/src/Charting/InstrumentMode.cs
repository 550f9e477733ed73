namespace Charting
{
	/// <summary>
	/// Single = 0 is the default; Multiple is 1.
	/// </summary>
	public enum InstrumentMode
	{
		Single,
		Multiple,
		// The names the options code gives the same two values (server rule
		// FUNCTION_DIRECT_OPTIONS_SELECTING): 0, options are reached through their underlier (the
		// forward), and 1, option series are selected directly.
		Default = Single,
		Underlier = Single,
		Forward = Single,
		ag_EXPERT = Multiple
	}
}
