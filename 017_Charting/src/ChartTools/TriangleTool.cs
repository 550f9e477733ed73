using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools
{
	/// <summary>
	/// Fixed shape of exactly three points.
	/// </summary>
	public class TriangleTool : ChartTools2.ColoredDrawingTool
	{
		public TriangleTool()
		{
			gdp = DataCacheToolToolType.Triangle;
			this.AllocatePoints(3);
		}

		public override int MinPointsCount
		{
			get
			{
				return 3;
			}
		}

		public override int MaxPointsCount
		{
			get
			{
				return 3;
			}
		}
    }
}
