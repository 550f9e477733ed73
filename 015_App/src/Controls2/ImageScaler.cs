using System.Drawing;
using System.Drawing.Drawing2D;

namespace Controls2
{
    /// <summary>
    /// Makes a copy of an image drawn at another size (avatars, channel pictures, icons of the forms),
    /// smoothed; a null image gives null.
    /// </summary>
    public static class ImageScaler
    {
        public static Image ResizeImage(Image image, int width, int height)
        {
            if (image == null || width <= 0 || height <= 0)
                return null;
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(image, new Rectangle(0, 0, width, height));
            }
            return result;
        }
    }
}
