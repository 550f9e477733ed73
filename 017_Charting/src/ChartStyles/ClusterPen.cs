using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// A pen of the cluster chart. The vertical cluster style draws its lines thicker: there the
    /// width is multiplied by the vertical factor.
    /// </summary>
    public class ClusterPen
    {
        private Pen pen;
        private Pen verticalPen;
        private readonly float width;
        private readonly double verticalFactor;

        public ClusterPen(Color color, float width, double verticalFactor)
        {
            this.width = width;
            this.verticalFactor = verticalFactor;
            SetColor(color);
        }

        public Color GetColor()
        {
            return pen.Color;
        }

        public void SetColor(Color color)
        {
            pen?.Dispose();
            verticalPen?.Dispose();
            pen = new Pen(color, width);
            verticalPen = new Pen(color, (float)(width * verticalFactor));
        }

        public Pen ForStyle(bool vertical)
        {
            return vertical ? verticalPen : pen;
        }
    }
}
