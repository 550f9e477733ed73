using System;
using System.Drawing;
using System.IO;

namespace Bindings2
{
    public static partial class ComboBoxHelper
    {
        /// <summary>
        /// A product's logo as the product catalogue card shows it: the logo's bytes (the server sends an SVG or a
        /// raster picture) drawn at that size; null when the product has no logo or its bytes are no picture, so the
        /// card shows its default logo.
        /// </summary>
        public static Bitmap LoadProductLogo(byte[] logo, Size size)
        {
            if (logo == null || logo.Length == 0)
            {
                return null;
            }
            try
            {
                using (MemoryStream stream = new MemoryStream(logo))
                using (Image image = Image.FromStream(stream))
                {
                    return new Bitmap(image, size);
                }
            }
            catch (Exception)
            {
                // Not a raster picture: the logo is read as SVG (null when it is not one either).
                return LoadSvgBitmap(logo, size);
            }
        }
    }
}
