namespace OrderEntry2
{
	/// <summary>
	/// A chart line's pen (ChartStyles.LineStyle, the analyzer's PenSettings) under the name the option analyzer
	/// restores a saved line's width by: StrokeWidth = its Width (as StrokeStyle is its Style).
	/// </summary>
	public static class PenSettingsNames
	{
		extension(ChartStyles.LineStyle style)
		{
			public int StrokeWidth
			{
				get { return style.Width; }
				set { style.Width = value; }
			}
		}
	}
}
