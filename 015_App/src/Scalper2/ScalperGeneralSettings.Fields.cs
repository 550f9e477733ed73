using System.Drawing;
using PopUpType = Scalper.CancelPopType;

namespace Scalper2
{
    /// <summary>
    /// The ladder's general settings: the text font, the pen of a new order's rectangle, the high/low price
    /// colours and their brushes (each colour property rebuilds its brush), the spread gap brush, and which
    /// order of a price a click cancels or a drag moves.
    /// </summary>
    internal partial class ScalperGeneralSettings
    {
        private Font textFont;
        private Pen newOrderPen;
        private Color highColor;
        private Color lowColor;
        private Color highFontColor;
        private Color lowFontColor;
        private SolidBrush highBrush;
        private SolidBrush lowBrush;
        private SolidBrush highFontBrush;
        private SolidBrush lowFontBrush;
        private SolidBrush spreadSpaceBrush;
        private PopUpType cancelPopType;
        private PopUpType replacePopType;
    }
}
