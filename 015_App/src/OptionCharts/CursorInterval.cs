using com.TalnoNor.Trading.AdvancedChartNamespace;

namespace OptionCharts
{
	/// <summary>
	/// The two crosslines that bound the analyzer's price range, each a range stick (its price in Data, the text shown
	/// beside it in AdditionalText). With UpdateDependentControls on, moving one moves the other with it (the range
	/// is a single price).
	/// </summary>
	public class CursorInterval
	{
		private readonly DateRangeStick[] crosslines = { new DateRangeStick(), new DateRangeStick() };

		public DateRangeStick[] Crosslines
		{
			get { return crosslines; }
		}

		public bool UpdateDependentControls { get; set; }

		/// <summary>Moves a crossline to a price (and the other one too while they depend on each other).</summary>
		public void Move(int index, double price)
		{
			crosslines[index].Data = price;
			if (UpdateDependentControls)
			{
				crosslines[1 - index].Data = price;
			}
		}
	}
}
