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

        /// <summary>Whether a theme may show the item's image inverted (on unless an owner turns it off; held with the item).</summary>
        public bool ImageInvertAllowed { get; private set; } = true;

        public void AllowImageInvert(bool allow)
        {
            ImageInvertAllowed = allow;
        }

    }
}
