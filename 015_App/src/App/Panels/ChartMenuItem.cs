using System.Windows.Forms;

namespace App.Panels
{
    /// <summary>An item of a panel's menu.</summary>
    public class ChartMenuItem : ToolStripMenuItem
    {
        public ChartMenuItem()
        {
        }

        public ChartMenuItem(string text)
            : base(text)
        {
        }

        public void SetShowShortcutKeys(bool show)
        {
            ShowShortcutKeys = show;
        }

        /// <summary>Whether a theme may show the item's image inverted (on unless an owner turns it off; held with the item).</summary>
        public bool ImageInvertAllowed { get; private set; } = true;

        public void AllowImageInvert(bool allow)
        {
            ImageInvertAllowed = allow;
        }

        /// <summary>The item's shortcut keys (none clears them).</summary>
        public void SetShortcut(Keys keys)
        {
            ShortcutKeys = keys;
        }
    }
}
