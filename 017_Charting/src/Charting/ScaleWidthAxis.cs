/*
 * Step-point axis that, when the window has a price scale, sets its width before drawing to the
 * client width minus the scale width plus one. It treats any click inside its rectangle as
 * handled.
 */
using System.Drawing;

namespace Charting
{
    public class ScaleWidthAxis : StepPointAxis
    {
        public ScaleWidthAxis(ChartScaleSettings settings)
            : base(settings)
        {
        }

        public override bool ProcessMouseClick(ChartHitMouseEventArgs e)
        {
            return Rectangle.Contains(e.X, e.Y);
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!Visible)
            {
                return;
            }
            if (window.ScaleRenderer != null)
            {
                _bounds.Width = window.ClientRectangle.Width - window.ScaleWidth + 1;
            }
            base.Draw(gr, window, windowsContainer, advParams);
        }
    }
}
