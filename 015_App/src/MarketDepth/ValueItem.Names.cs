using System.Drawing;

namespace MarketDepth
{
    /// <summary>
    /// A value row under the names the option analyzer's line table reads and sets them by: whether the line is
    /// shown (the row's check), its colour and its width (the row's LineWidth column); a number row's value is the
    /// line's shift.
    /// </summary>
    internal partial class ValueItem<T>
    {
        public bool IsVisible { get { return anwv; } set { anwv = value; } }

        public Color LineColor { get { return anww; } set { anww = value; } }

        public int LineWidth { get { return anwy; } set { anwy = value; } }

        // The row's value, for the typed rows below.
        protected T RowValue { get { return anwx; } set { anwx = value; } }
    }

    internal partial class DoubleItem
    {
        public double Shift { get { return RowValue; } set { RowValue = value; } }
    }
}
