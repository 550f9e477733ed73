namespace OptionCharts
{
	/// <summary>
	/// Whether a chart must be drawn again in full. Setting NeedFullRedraw asks the chart for a repaint (from any
	/// thread); the chart clears it once it has painted.
	/// </summary>
	public class RedrawState
	{
		private readonly ChartHost owner;
		private volatile bool needFullRedraw;

		public RedrawState(ChartHost owner)
		{
			this.owner = owner;
		}

		public bool NeedFullRedraw
		{
			get { return needFullRedraw; }
			set
			{
				needFullRedraw = value;
				if (value)
				{
					owner.RequestRedraw();
				}
			}
		}
	}
}
