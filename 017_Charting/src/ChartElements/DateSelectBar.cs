using System.Drawing;

namespace ChartElements
{
    /// <summary>
    /// The strip at the bottom of the chart's plot area in which an analysis element's range is selected: its height
    /// and the colour of the range's date texts.
    /// </summary>
    public class DateSelectBar
    {
        public const int Height = 18;

        public Color ForeColor { get; set; } = Color.Gray;

        /// <summary>The strip inside a plot rectangle.</summary>
        public Rectangle GetBounds(Rectangle plot)
        {
            return new Rectangle(plot.Left, plot.Bottom - Height, plot.Width, Height);
        }
    }
}
