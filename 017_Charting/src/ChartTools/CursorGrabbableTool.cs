/*
 * Supplies a grab cursor that is reloaded from the current theme's two-way grab cursor path each
 * time ThemeChanged runs.
 */
using System.Windows.Forms;
using App.Charts.Drawings;
using AppCore;

namespace ChartTools
{
    /// <summary>
    /// Инструмент с курсором захвата, зависящим от темы.
    /// </summary>
    public class CursorGrabbableTool : ChartDrawingTool
    {
        Cursor grabCursor;

        public override Cursor GrabCursor
        {
            get
            {
                // Null until ThemeChanged has run at least once.
                return grabCursor;
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            grabCursor = ResourceLoader.LoadCursor(ThemeProvider.ThemeManager().Theme.Chart_GrabCursor_TwoWay_Path, 0, 0);
        }

        public CursorGrabbableTool()
        {
        }
    }
}
