using System.Collections.Generic;
using System.Drawing;

namespace App.Panels
{
    /// <summary>
    /// The Trading Central panel's images by kind (its placeholder for the report picture): one
    /// shared instance each, loaded from the theme once (a blank image where the theme has none),
    /// so the panel can tell it from the report images it disposes.
    /// </summary>
    public static class TradingCentralImages
    {
        public static class Images
        {
            private static readonly Dictionary<AppImage, Image> images = new Dictionary<AppImage, Image>();

            public static Image GetImage(AppImage kind)
            {
                lock (images)
                {
                    if (!images.TryGetValue(kind, out Image image))
                    {
                        image = AppContext2.Instance?.ThemeColors?.GetBitmap("external_trading_tools.trading_central_logo_default.png", false) ?? new Bitmap(1, 1);
                        images[kind] = image;
                    }
                    return image;
                }
            }
        }
    }
}
