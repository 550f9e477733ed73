/*
 * Abstract drawing-tool base whose constructor runs InitBlock, which applies the base defaults,
 * clears levelOnLine and points rays right.
 */
using ChartTools;

namespace ChartTools2
{
    public abstract class FibonacciToolDefaults : DrawingTool
    {
        protected bool levelOnLine;

        protected FibonacciToolDefaults()
        {
            InitBlock();
        }
        public override void InitBlock()
        {
            base.InitBlock();
            levelOnLine = false;
            rayDirection = RayDirection.Right;
        }
    }
}
