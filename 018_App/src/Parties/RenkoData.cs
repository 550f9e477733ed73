using Charting3;
using com.TalnoNor.Trading.cash;

namespace Parties
{
	/// <summary>
	/// Renko settings (Charting3.RenkoSettings) under the names the time-frame editor reads the renko
	/// page by, in the page's order: the brick size, the style, the advanced styles' extension and
	/// inversion (the two rows those styles show), and the three check boxes (show wicks, build the
	/// current bar, a new box on a break).
	/// </summary>
	public class RenkoData : RenkoSettings
	{
		public RenkoData(RenkoStyle style, int brickSize, int extension, int inversion, bool showWicks, bool buildCurrentBar, bool newBoxOnBreak)
			: base(style, brickSize, extension, inversion, showWicks, buildCurrentBar, newBoxOnBreak)
		{
		}

		/// <summary>Settings read back from their key ("size$style$extension$inversion$wicks$current$newBox").</summary>
		public RenkoData(string additionalKey) : base(additionalKey)
		{
		}

	}
}
