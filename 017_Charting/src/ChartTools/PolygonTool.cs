/*
 * Polygon drawing tool that allocates three points, requires at least three and allows up to
 * int.MaxValue.
 */
using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools
{
	public class PolygonTool : ChartTools2.ColoredDrawingTool
	{
		public PolygonTool()
		{
			gdp = DataCacheToolToolType.Polygon;
			this.AllocatePoints(3);
		}

		public override int MaxPointsCount
		{
			get
			{
				return int.MaxValue;
			}
		}

		public override int MinPointsCount
		{
			get
			{
				return 3;
			}
		}
    }
}
