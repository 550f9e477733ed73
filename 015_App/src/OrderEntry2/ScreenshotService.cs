using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace OrderEntry2
{
    /// <summary>
    /// The program's screen capture: copies an area of the screen into an image, scaled down to
    /// maxSize when that is not empty, hands it with the text to the handler and returns it. The
    /// main window registers Capture with ChartServices.ScreenshotProvider; the bug report and the
    /// analyst chart panel call it under their own names (CaptureRegion, ScreenCapture).
    /// </summary>
    public static class ScreenshotService
    {
        /// <summary>
        /// Captures the screen area. Returns null (and calls no handler) when the area is empty.
        /// </summary>
        public static Image Capture(Action<Image, string> handler, Rectangle area, Size maxSize, string text)
        {
            if (area.Width <= 0 || area.Height <= 0)
                return null;

            Image image = new Bitmap(area.Width, area.Height);
            using (var gr = Graphics.FromImage(image))
            {
                gr.CopyFromScreen(area.Location, Point.Empty, area.Size);
            }

            // Scaled down (keeping the proportions) only when a maximum is given and exceeded.
            if (!maxSize.IsEmpty && (area.Width > maxSize.Width || area.Height > maxSize.Height))
            {
                var scale = Math.Min((double)maxSize.Width / area.Width, (double)maxSize.Height / area.Height);
                var width = Math.Max(1, (int)(area.Width * scale));
                var height = Math.Max(1, (int)(area.Height * scale));
                var scaled = new Bitmap(width, height);
                using (var gr = Graphics.FromImage(scaled))
                {
                    gr.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    gr.DrawImage(image, new Rectangle(0, 0, width, height));
                }
                image.Dispose();
                image = scaled;
            }

            if (handler != null)
                handler(image, text);
            return image;
        }
    }
}
