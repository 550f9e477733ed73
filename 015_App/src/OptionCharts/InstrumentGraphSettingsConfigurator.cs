namespace OptionCharts
{
	/// <summary>Sets a price chart's shown part (its interval) from its data when none is set.</summary>
	public class InstrumentGraphSettingsConfigurator
	{
		private readonly PriceChart chart;

		public InstrumentGraphSettingsConfigurator(PriceChart chart)
		{
			this.chart = chart;
		}

		public void EnsureIntervalIsSet()
		{
			if (chart.XY.IsEmpty)
			{
				XYModel bounds = chart.GetDataBounds();
				if (!bounds.IsEmpty)
				{
					chart.SetXY(bounds);
				}
			}
		}
	}
}
