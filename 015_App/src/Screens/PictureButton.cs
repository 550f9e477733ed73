using System.Drawing;
using System.Windows.Forms;

namespace Screens
{
    /// <summary>
    /// A flat button of a picture and a caption on the screen's own background (the tiles of the
    /// script IDE's welcome screen); the screen swaps its picture and text colour on hover.
    /// </summary>
    public class PictureButton : Button
    {
        public PictureButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.MouseOverBackColor = Color.Transparent;
            FlatAppearance.MouseDownBackColor = Color.Transparent;
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
            TabStop = false;
            UseVisualStyleBackColor = false;
        }
    }
}
