using Charting3;
using com.TalnoNor.Trading.cash;

namespace Parties
{
	/// <summary>
	/// A market profile study (Charting3.ProfileAnalysis): the bars each profile is built from, a
	/// time unit and a count; the time frame's own period is the profile's length.
	/// </summary>
	public class MarketProfileData : ProfileAnalysis
	{
		public MarketProfileData(TimePeriods vpModfactor, int vpModfactorMultiplier) : base(vpModfactor, vpModfactorMultiplier)
		{
		}

		/// <summary>A study read back from its key ("Market profile:unit:count").</summary>
		public MarketProfileData(string additionalKey) : base(additionalKey)
		{
		}
	}
}
