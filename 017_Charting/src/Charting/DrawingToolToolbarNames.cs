using System.Drawing;

namespace Charting
{
    /// <summary>
    /// The drawing toolbar's items read a drawing's label colours under these names: its text
    /// colour is the drawing's fore colour (the label text), and its background is opaque while
    /// the back colour has full alpha (the toggle makes it half transparent or opaque again,
    /// keeping the colour).
    /// </summary>
    public static class DrawingToolToolbarNames
    {
        extension(ChartTools.DrawingTool t)
        {

            public bool OpaqueBG
            {
                get { return t.BackColor.A == 255; }
                set { t.BackColor = Color.FromArgb(value ? 255 : 128, t.BackColor); }
            }
        }
    }
}
