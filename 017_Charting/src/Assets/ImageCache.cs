using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Assets
{
    /// <summary>
    /// The chart's images and cursors from the theme's resources, loaded once each.
    /// </summary>
    public static class ImageCache
    {
        private static readonly Dictionary<string, Bitmap> images = new Dictionary<string, Bitmap>();
        private static readonly Dictionary<string, Cursor> cursors = new Dictionary<string, Cursor>();

        /// <summary>
        /// The theme's image of the given name (hot spot arguments are for cursors).
        /// </summary>
        public static Bitmap Load(string name, int hotX, int hotY)
        {
            lock (images)
            {
                Bitmap image;
                if (!images.TryGetValue(name, out image))
                {
                    image = App.Runtime.ThemeManager.Instance.ActiveTheme.GetBitmap(name, false);
                    images[name] = image;
                }
                return image;
            }
        }

        /// <summary>
        /// A cursor made from the theme's image of the given name, with its hot spot at (hotX, hotY).
        /// </summary>
        public static Cursor LoadCursor(string name, int hotX, int hotY)
        {
            lock (cursors)
            {
                Cursor cursor;
                if (!cursors.TryGetValue(name, out cursor))
                {
                    cursor = Cursors.Default;
                    Bitmap image = Load(name, hotX, hotY);
                    if (image != null)
                    {
                        try
                        {
                            cursor = new Cursor(image.GetHicon());
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    cursors[name] = cursor;
                }
                return cursor;
            }
        }

        /// <summary>
        /// A cursor from a theme cursor file path (hashed name).
        /// </summary>
        public static Cursor yh(string path, int hotX, int hotY)
        {
            return App.Runtime.ThemeManager.Instance.ActiveTheme.GetCursor(path) ?? Cursors.Default;
        }
    }
}
