using com.TalnoNor.Trading.util;

namespace OrderEntry2
{
	/// <summary>
	/// Whether the night (overnight) trading session is on now, under the name the chart's quantity bar reads
	/// on Utils (its overnight button starts checked while it is on). No message of the terminal reports the
	/// session's state, so it stays off until something sets it.
	/// </summary>
	public static class NightSessionNames
	{
		private static bool inNightSession;

		extension(Utils)
		{
			public static bool isInNightSession
			{
				get { return inNightSession; }
				set { inNightSession = value; }
			}
		}
	}
}
