/*
 * Base class for tools that start with no area fill and the perspective line style. Its
 * constructor runs the virtual InitBlock, so a derived override runs before the derived
 * constructor body.
 */
using App.Charts.Drawings;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;

namespace ChartTools
{
    public abstract class DefaultToolBase : ChartDrawingTool
    {
        protected DefaultToolBase()
        {
            InitBlock();
        }

        public override void InitBlock()
        {
            base.InitBlock();
            fillArea = false;
            lineStyle = LineStyle.LinePerspective;
        }
    }
}
