using Charting3;

namespace Parties
{
	/// <summary>Kagi settings (Charting3.KagiSettings): the reversal amount in points.</summary>
	public class KagiData : KagiSettings
	{
		public KagiData(int reversalAmount) : base(reversalAmount)
		{
		}

		public KagiData(string additionalKey) : base(additionalKey)
		{
		}
	}
}
