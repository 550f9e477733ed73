using System.Drawing;

namespace AppHost
{
    /// <summary>
    /// An image of the active theme, by its resource name; it is read from the theme when asked
    /// for, so it follows theme changes.
    /// </summary>
    public class ThemedImage
    {
        private readonly string name;

        public ThemedImage(string name)
        {
            this.name = name;
        }

        public Image GetImage(ImageState state)
        {
            return App.Runtime.ThemeManager.Instance.ActiveTheme.GetBitmap(name, false);
        }
    }
}
