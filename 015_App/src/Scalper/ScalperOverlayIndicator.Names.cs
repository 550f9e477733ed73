using System.Drawing;

namespace Scalper
{
    /// <summary>
    /// The overlay indicator's settings under the names the scalper's settings pieces use: the settings list
    /// (Visible, Symbol, DataType, LineColor, LineStyle, Shift, PriceMarkerVisible, RightMarginPercent) and
    /// callBack (beeps = "property.OverlayVisible", cursorShift, showPriceMarker, cursorShiftPercent); Shift
    /// is the spacing of the line's points, the price marker is the change label at the newest price.
    /// </summary>
    public partial class ScalperOverlayIndicator
    {
        public bool Visible { get { return drawEnabled; } set { drawEnabled = value; } }
        public int Shift { get { return pointSpacing; } set { pointSpacing = value; } }
        public bool PriceMarkerVisible { get { return showChangeLabel; } set { showChangeLabel = value; } }
        public int RightMarginPercent { get { return rightMarginPercent; } set { rightMarginPercent = value; } }
        public Font TextFont { get { return labelFont; } set { labelFont = value; } }
    }
}
