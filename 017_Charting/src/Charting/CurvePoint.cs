using System.Drawing;

namespace Charting
{
    /// <summary>
    /// A point of an indicator's curve on screen and the colour the curve has there (Empty: the
    /// line's own colour).
    /// </summary>
    public struct CurvePoint
    {
        public PointF _point;
        public Color _pointColor;

        public CurvePoint(PointF point, Color pointColor)
        {
            _point = point;
            _pointColor = pointColor;
        }
    }
}
