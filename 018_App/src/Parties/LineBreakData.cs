using Charting3;

namespace Parties
{
	/// <summary>Line break settings (Charting3.ThreeLineBreakSettings): the number of lines a reversal breaks.</summary>
	public class LineBreakData : ThreeLineBreakSettings
	{
		public LineBreakData(int lineBreaks) : base(lineBreaks)
		{
		}

		public LineBreakData(string additionalKey) : base(additionalKey)
		{
		}
	}
}
