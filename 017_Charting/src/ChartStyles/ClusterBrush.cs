using System.Drawing;

namespace ChartStyles
{
    /// <summary>
    /// A brush of the cluster chart. The vertical cluster style paints its cells lighter: there
    /// the colour's opacity is divided by the vertical factor.
    /// </summary>
    public class ClusterBrush
    {
        private SolidBrush brush;
        private SolidBrush verticalBrush;
        private readonly double verticalFactor;

        public ClusterBrush(Color color, double verticalFactor)
        {
            this.verticalFactor = verticalFactor <= 0 ? 1 : verticalFactor;
            SetColor(color);
        }

        public Color GetColor()
        {
            return brush.Color;
        }

        public void SetColor(Color color)
        {
            if (brush != null && brush.Color == color)
                return;
            brush?.Dispose();
            verticalBrush?.Dispose();
            brush = new SolidBrush(color);
            verticalBrush = new SolidBrush(Color.FromArgb((int)(color.A / verticalFactor), color));
        }

        public Brush ForStyle(bool vertical)
        {
            return vertical ? verticalBrush : brush;
        }

        public static Brush ToBrush(ClusterBrush clusterBrush)
        {
            return clusterBrush?.brush;
        }
    }
}
