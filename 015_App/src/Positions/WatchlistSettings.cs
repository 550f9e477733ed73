namespace Positions
{
	/// <summary>
	/// The watchlists' program-wide switches: DisplayAllSymbols (the console's "display all symbols" check box, taken
	/// into account at the next login) and AlwaysSubscribe (a row counts as subscribed to quotes even before it has an
	/// instrument). Both are off until set.
	/// </summary>
	public static partial class WatchlistSettings
	{
		public static bool DisplayAllSymbols { get; set; }

		public static bool AlwaysSubscribe { get; set; }
	}
}
