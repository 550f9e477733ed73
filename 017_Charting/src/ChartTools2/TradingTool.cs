/*
 * Defines a trading tool that takes one anchor point and reports one as its minimum point count.
 */
using com.TalnoNor.Trading.cache.Tools;
using ChartTools;


namespace ChartTools2
{
	public class TradingTool : DrawingTool
    {
        public TradingTool()
        {
            chartToolType = DataCacheToolToolType.TradingTool;
            AllocatePoints(1);
        }

        public override int MinPointsCount
        {
            get
            {
                return 1;
            }
        }

    }
}
