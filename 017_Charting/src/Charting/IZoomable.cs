/*
 * Declares IZoomable, with a read-only BarsToRight and a ZoomToRectangle that takes a rectangle
 * and a start point.
 */
using Charting;

    namespace Charting
    {
        public interface IZoomable
        {
            int BarsToRight { get; }

            void ZoomToRectangle(System.Drawing.Rectangle rect, System.Drawing.Point startPoint);
        }
    }
