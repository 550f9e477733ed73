using System.Drawing;

namespace Charting
{
    public class CountSpacingScaler : EvenSpacingScaler
    {
        public CountSpacingScaler()
        {
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            // Runs only when autoscaling is on; a zero count would divide by zero.
            if (!UseInAutoscale || Series == null || Series.Count == 0)
            {
                return;
            }
            // Divides by the count, not the gaps, so every point gets a full slot; 5 points on 400
            // px gives 80 px.
            window.ScaleX = (double)window.ClientRectangle.Width / Series.Count;
            // The window is placed by its last bar, so the view of every point ends on the last one.
            window.LastBar = Series.Count - 1;
        }
    }
}
