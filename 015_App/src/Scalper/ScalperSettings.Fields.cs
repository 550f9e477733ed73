using System.Drawing;

namespace Scalper
{
    /// <summary>
    /// The colours, brushes, pens and fonts of the scalper's settings (each colour property rebuilds its brush).
    /// </summary>
    internal partial class ScalperSettings
    {
        private Color _highFontColor;
        private Color _lowFontColor;
        private Color _highColor;
        private Color _lowColor;
        private SolidBrush _highBrush;
        private SolidBrush _lowBrush;
        private SolidBrush _highBrushBorder;
        private SolidBrush _lowBrushBorder;
        private SolidBrush _spreadSpaceBrush;
        private Pen _newOrderPen;
        private Font _mainTextFont;
        private CancelPopType _cancelPopType;
        private CancelPopType _replacePopType;
    }
}
