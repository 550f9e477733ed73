using System.Drawing;

namespace ChartElements
{
    /// <summary>
    /// The look of an analysis element's date selection bar: the selected range's fill and outline, the hovered bar's
    /// fill, and the same three for a narrow selection (a few pixels wide, drawn as a small marker). The panel sets the
    /// colours from its theme.
    /// </summary>
    public class DateSelectBarStyle
    {
        public SolidBrush SelectionBrush { get; } = new SolidBrush(Color.FromArgb(60, 70, 130, 180));

        public SolidBrush HoverBrush { get; } = new SolidBrush(Color.FromArgb(30, 70, 130, 180));

        public SolidBrush SmallSelectionBrush { get; } = new SolidBrush(Color.FromArgb(120, 70, 130, 180));

        public SolidBrush SmallHoverBrush { get; } = new SolidBrush(Color.FromArgb(60, 70, 130, 180));

        public Pen SelectionPen { get; } = new Pen(Color.SteelBlue);

        public Pen SmallSelectionPen { get; } = new Pen(Color.SteelBlue);
    }
}
