using Charting3;
using com.TalnoNor.Trading.cash;

namespace Parties
{
	/// <summary>Point and figure settings (Charting3.PointAndFigureSettings): the box size, the style and the reversal in boxes.</summary>
	public class PointAndFigureData : PointAndFigureSettings
	{
		public PointAndFigureData(int boxSize, PNFStyle style, int reversal) : base(boxSize, style, reversal)
		{
		}

		public PointAndFigureData(string additionalKey) : base(additionalKey)
		{
		}
	}
}
