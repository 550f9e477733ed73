using System.Windows.Forms;

namespace OrderEntry2
{
    /// <summary>
    /// The area a LabelHostPanel paints its label and border on, laid over the hosted input: a
    /// double-buffered panel that may be transparent, so the input shows where nothing is painted.
    /// </summary>
    public class BackgroundOverlay : Panel
    {
        public BackgroundOverlay()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }
    }
}
