using System.Drawing;
using System.Windows.Forms;

namespace App.Runtime
{
    /// <summary>
    /// The menus of a right-to-left language (Arabic, Hebrew), set by the main window's Localize: the texts
    /// are mirrored by the menus themselves (their RightToLeft), the sub-menu arrow this renderer draws is
    /// placed at the item's left edge and points left.
    /// </summary>
    public partial class ThemedMenuRenderer
    {
        private bool rightToLeft;

        public void SetRightToLeft(bool rightToLeft)
        {
            this.rightToLeft = rightToLeft;
        }

        /// <summary>
        /// The sub-menu arrow, 20 pixels from the right edge and centred vertically; mirrored (at the
        /// same distance from the left edge, flipped) while the menus are right to left.
        /// </summary>
        private void DrawArrow(ToolStripArrowRenderEventArgs e, Image image)
        {
            int y = (e.Item.Height - image.Height) / 2;
            if (rightToLeft)
                e.Graphics.DrawImage(image, new Rectangle(20, y, -image.Width, image.Height));
            else
                e.Graphics.DrawImage(image, e.Item.Width - 20, y, image.Width, image.Height);
        }
    }
}
