/*
 * Triangle drawing with a filled background, fixed at three points: three are allocated, and three
 * is both the minimum and the maximum.
 */
using Runtime.Script.Charts.Drawings;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Tools;
using ChartTools;

namespace App.Charts.Drawings
{
    public class TriangleTool : ColoredBackgroundTool
    {
        public TriangleTool()
            : base()
        {
            m_ToolType = DataCacheToolToolType.Triangle;
            AllocatePoints(3);
        }

        override public int MinPointsCount
        {
            get { return 3; }
        }

        override public int MaxPointsCount
        {
            get { return 3; }
        }


    }
}
