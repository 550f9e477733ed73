/*
 * Circle drawing tool set by exactly two user points, which allocates 80 extra points beyond them,
 * matching AdditionalPointsCount, for 82 slots in all.
 */
using com.TalnoNor.Trading.cache.Tools;

namespace ChartTools2
{
    public class CircleTool : ColoredDrawingTool
    {
        public CircleTool()
        {
            toolType = DataCacheToolToolType.Circle;
            AllocatePoints(2 + 80);
        }
        public override int MinPointsCount
        {
            get { return 2; }
        }
        public override int MaxPointsCount
        {
            get { return 2; }
        }
        public override int AdditionalPointsCount
        {
            get { return 80; }
        }
    }
}
