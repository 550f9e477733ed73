/*
 * A drawing tool whose grab cursor is a two-way resize cursor. Each time the theme changes, it is
 * built by ImageCache.yh from the active theme's two-way grab cursor path, after the base tool has
 * handled the change.
 */
using System.Windows.Forms;
using Assets;
using ChartTools;

namespace ChartTools2
{
    public partial class GrabbableTool : DrawingTool
    {
        public GrabbableTool()
        {

        }

        public override Cursor GrabCursor
        {
            get
            {
                return _horizontalResizeCursor;
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            _horizontalResizeCursor = ImageCache.yh(ThemeManager.Instance.ActiveTheme.Chart_GrabCursor_TwoWay_Path, 0, 0);
        }

        #region Fields

        protected internal Cursor _horizontalResizeCursor;

        #endregion
    }
}
