using System.Drawing;
using System.Drawing.Drawing2D;
using com.TalnoNor.Trading.util;


namespace Charting
{
    /// <summary>
    /// Brushes and pens for chart activity layer
    /// </summary>
    public class ChartDrawingResources
    {
        /// <summary>
        /// Line pen
        /// </summary>
        public Pen LinePen;

        /// <summary>
        /// Highlight pen
        /// </summary>
        public Pen HighlightPen;

        /// <summary>
        /// Background brush
        /// </summary>
        public SolidBrush BackgroundBrush;

        /// <summary>
        /// Fill brush
        /// </summary>
        public SolidBrush FillBrush;

        /// <summary>
        /// Text brush
        /// </summary>
        public SolidBrush TextBrush;

        /// <summary>
        /// Accent brush
        /// </summary>
        public SolidBrush AccentBrush;

        /// <summary>
        /// Constructor
        /// </summary>
        public ChartDrawingResources()
        {
            // Every pen and brush starts blue with a 2-pixel solid line. Callers are expected to
            // set the real colours.
            LinePen = Utils.CreatePen(Color.Blue, 2, DashStyle.Solid);
            HighlightPen = Utils.CreatePen(Color.Blue, 2, DashStyle.Solid);
            FillBrush = new SolidBrush(Color.Blue);
            BackgroundBrush = new SolidBrush(Color.Blue);
            TextBrush = new SolidBrush(Color.Blue);
            AccentBrush = new SolidBrush(Color.Blue);
        }
    }
}
