using Charting3;

namespace Parties
{
	/// <summary>Volume range settings (Charting3.VolumeRangeSettings): the volume each bar holds.</summary>
	public class VolumeRangeData : VolumeRangeSettings
	{
		public VolumeRangeData(decimal volume) : base(volume)
		{
		}

		public VolumeRangeData(string additionalKey) : base(additionalKey)
		{
		}
	}
}
