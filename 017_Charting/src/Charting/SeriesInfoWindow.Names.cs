using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The returns info box's names over the data box it derives from: the cursor's last place over the window, the
    /// window's time at a pixel, and the format the value boxes are measured with.
    /// </summary>
    partial class SeriesInfoWindow
    {
        private WindowTimes TimeConverter => new WindowTimes(chartWindow);

        private sealed class WindowTimes
        {
            private readonly ChartWindow window;

            public WindowTimes(ChartWindow window) { this.window = window; }

            public decimal ToDecimal(int x) => window != null && window.PointsConverter != null ? window.PointsConverter.PixelToTime(x) : 0m;
        }
    }

    /// <summary>A colour's grey (its luminance), or with contrast the black or white that reads on it.</summary>
    internal static class ColorGreyNames
    {
        extension(com.TalnoNor.Trading.util.Utils)
        {
            public static Color ToGrayscale(Color color, bool contrast)
            {
                int grey = (int)(0.299 * color.R + 0.587 * color.G + 0.114 * color.B);
                if (contrast)
                    return grey > 127 ? Color.Black : Color.White;
                return Color.FromArgb(color.A, grey, grey, grey);
            }
        }
    }
}
