using System.Drawing;
using System.Drawing.Drawing2D;

namespace QuickTableControls
{
    /// <summary>
    /// The drawing aids of the tables' style that cell painters share: a thin dotted pen in the theme's grid
    /// colour (a divider inside a cell). Made again when the theme's grid colour changed.
    /// </summary>
    public class CellStyleInfo
    {
        private static CellStyleInfo current;

        private CellStyleInfo(Color gridColor)
        {
            GridColor = gridColor;
            thinDotPen = new Pen(gridColor, 1f) { DashStyle = DashStyle.Dot };
        }

        public Color GridColor { get; }

        public readonly Pen thinDotPen;

        public static CellStyleInfo Current
        {
            get
            {
                Color gridColor = AppContext2.Instance.ThemeColors.Colors.TableGridColor;
                CellStyleInfo info = current;
                if (info == null || info.GridColor != gridColor)
                {
                    info = new CellStyleInfo(gridColor);
                    current = info;
                }
                return info;
            }
        }
    }
}
