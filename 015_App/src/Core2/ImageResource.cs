using System.Drawing;

namespace Core2
{
    /// <summary>
    /// A picture of the theme named by its theme path (such as "i_messagebox.32x32_icon_info.png"): the bitmap is
    /// taken from the active theme each time it is asked for, so a theme change shows the new theme's picture,
    /// as the copy for the calling thread (App.Runtime.ScaleMode) that Theme.GetBitmap hands out.
    /// </summary>
    public class ImageResource
    {
        private readonly string path;

        public ImageResource(string path)
        {
            this.path = path;
        }

        /// <summary>The theme path of the picture.</summary>
        public string Path
        {
            get { return path; }
        }

        /// <summary>The active theme's bitmap for the calling thread (OrderEntry2/AdvancedColorButton.cs).</summary>
        public Image GetImage(App.Runtime.ScaleMode thread)
        {
            return AppContext2.Instance.ThemeColors.GetBitmap(path, thread);
        }
    }
}
