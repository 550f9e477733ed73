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

        /// <summary>The item's shortcut keys (none clears them).</summary>
        public void SetShortcut(Keys keys)
        {
            ShortcutKeys = keys;
        }
    }
}
