/*
 * Sets ScaleX so the series' points spread evenly over the client width, for example 101 points
 * across 500 px give 5 px. Fewer than two points leave ScaleX unchanged.
 */
using System.Drawing;

namespace Charting
{
    public class EvenSpacingScaler : ChartIndicatorBase
    {
        public EvenSpacingScaler()
            : base()
        {
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (Series == null || Series.Count <= 1)
            {
                return;
            }
            window.ScaleX = (double)window.ClientRectangle.Width / (Series.Count - 1);
        }
    }
}
