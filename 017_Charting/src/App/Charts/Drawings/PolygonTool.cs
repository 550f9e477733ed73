/*
 * Polygon drawing with a filled background: it starts with three points and accepts any count from
 * three up to Int32.MaxValue.
 */
using System;
using Runtime.Script.Charts.Drawings;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache.Tools;
using ChartTools;

namespace App.Charts.Drawings
{
    public class PolygonTool : ColoredBackgroundTool
    {
        public PolygonTool()
            : base()
        {
            m_ToolType = DataCacheToolToolType.Polygon;
            AllocatePoints(3);
        }


        override public int MaxPointsCount
        {
            get { return Int32.MaxValue; }
        }

        override public int MinPointsCount
        {
            get { return 3; }
        }
    }
}
