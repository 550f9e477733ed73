namespace OptionCharts
{
	/// <summary>
	/// The part of a price chart shown: the price range across and the value range up. NULL is no range: the chart
	/// fits its data the next time its interval is set.
	/// </summary>
	public class XYModel
	{
		public static readonly XYModel NULL = new XYModel(double.NaN, double.NaN, double.NaN, double.NaN);

		public XYModel(double minX, double maxX, double minY, double maxY)
		{
			MinX = minX;
			MaxX = maxX;
			MinY = minY;
			MaxY = maxY;
		}

		public double MinX { get; private set; }

		public double MaxX { get; private set; }

		public double MinY { get; private set; }

		public double MaxY { get; private set; }

		public bool IsEmpty
		{
			get { return double.IsNaN(MinX) || double.IsNaN(MaxX) || double.IsNaN(MinY) || double.IsNaN(MaxY) || MaxX <= MinX || MaxY <= MinY; }
		}
	}
}
