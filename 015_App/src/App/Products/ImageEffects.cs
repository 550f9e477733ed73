using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace App.Products
{
    /// <summary>Image effects of the product cards.</summary>
    public static class ImageEffects
    {
        /// <summary>
        /// A shadow of the image: its shape in black at the given opacity, blurred over the given radius (pixels)
        /// and moved by the offset. The result has the image's size; null for no image.
        /// </summary>
        public static Image CreateShadow(Bitmap image, int blurRadius, float opacity, int offsetX, int offsetY)
        {
            if (image == null)
            {
                return null;
            }
            int width = image.Width, height = image.Height;
            Bitmap shadow = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            float[,] alpha = new float[width, height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int sx = x - offsetX, sy = y - offsetY;
                    alpha[x, y] = sx >= 0 && sy >= 0 && sx < width && sy < height ? image.GetPixel(sx, sy).A / 255f : 0f;
                }
            }
            int r = Math.Max(0, blurRadius);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    float sum = 0f;
                    int count = 0;
                    for (int dy = -r; dy <= r; dy++)
                    {
                        for (int dx = -r; dx <= r; dx++)
                        {
                            int nx = x + dx, ny = y + dy;
                            if (nx >= 0 && ny >= 0 && nx < width && ny < height)
                            {
                                sum += alpha[nx, ny];
                                count++;
                            }
                        }
                    }
                    int a = (int)Math.Round(Math.Min(1f, Math.Max(0f, opacity)) * 255f * (count == 0 ? 0f : sum / count));
                    shadow.SetPixel(x, y, Color.FromArgb(a, 0, 0, 0));
                }
            }
            return shadow;
        }
    }
}
