namespace OptionCharts
{
	/// <summary>
	/// The two crosslines that bound the analyzer's price range. With UpdateDependentControls on, moving one moves the
	/// other with it (the range is a single price).
	/// </summary>
	public class CursorInterval
	{
		private readonly Crossline[] crosslines = { new Crossline(), new Crossline() };

		public Crossline[] Crosslines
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
