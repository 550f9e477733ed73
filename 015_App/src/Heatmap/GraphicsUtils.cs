using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Heatmap
{
    /// <summary>
    /// The heatmap info strip's logo shadows: a copy of the logo in one tone (0 black, 1 white) at a fraction of the
    /// logo's opacity, moved down and right by the offset and spread outwards by the given number of pixels, which the
    /// strip's picture box draws under the logo.
    /// </summary>
    internal static class GraphicsUtils
    {
        public static Image CreateColorMatrixImage(Bitmap source, int tone, float opacity, int offset, int spread)
        {
            if (source == null)
                return null;
            int width = source.Width, height = source.Height;
            byte level = (byte)(tone != 0 ? 255 : 0);
            var alpha = new byte[width, height];
            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    alpha[x, y] = source.GetPixel(x, y).A;
            var shadow = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // The strongest logo pixel within the spread, taken from where the offset moves it from.
                    int strongest = 0;
                    for (int dx = -spread; dx <= spread; dx++)
                    {
                        for (int dy = -spread; dy <= spread; dy++)
                        {
                            int sx = x - offset + dx, sy = y - offset + dy;
                            if (sx >= 0 && sy >= 0 && sx < width && sy < height && alpha[sx, sy] > strongest)
                                strongest = alpha[sx, sy];
                        }
                    }
                    int a = (int)Math.Round(strongest * Math.Max(0f, Math.Min(1f, opacity)));
                    if (a > 0)
                        shadow.SetPixel(x, y, Color.FromArgb(a, level, level, level));
                }
            }
            return shadow;
        }
    }
}
