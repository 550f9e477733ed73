/*
 * Defines a circle tool placed with exactly two points plus 80 additional points, which together
 * make up the 82 slots the constructor allocates.
 */
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    public class CircleTool : ColoredBackgroundTool
    {
        public CircleTool()
        {
            ToolType = DataCacheToolToolType.Circle;
            AllocatePoints(82);
        }

        public override int MinPointsCount => 2;

        public override int MaxPointsCount => 2;

        public override int AdditionalPointsCount => 80;
    }
}
