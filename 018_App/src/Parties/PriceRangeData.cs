using Charting3;

namespace Parties
{
	/// <summary>
	/// The settings of range bars (Charting3.RangeSettings, the mode of period 2011) with the range
	/// size under the name the time-frame selector sets.
	/// </summary>
	public class PriceRangeData : RangeSettings
	{
		public PriceRangeData(string additionalKey = "") : base(additionalKey)
		{
		}
	}
}
