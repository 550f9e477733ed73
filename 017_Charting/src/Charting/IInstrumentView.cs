using System;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    /// <summary>
    /// The data-source box (DataSourcePanel) under the name the panels create and reach it by
    /// (the order entry's data-source control, the quote panel, the scalper): the same box, with
    /// the panels' names of its tooltip text, value brush and font.
    /// </summary>
    class IInstrumentView : DataSourcePanel
    {
        public IInstrumentView(Control parentControl) : base(parentControl)
        {
        }

        /// <summary>The tooltip of the expand/collapse button (GetAllowedStateText).</summary>
        public string GetTooltipText(bool collapsed) { return GetAllowedStateText(collapsed); }

        /// <summary>The brush of the quote values (SetTextBrush).</summary>
        public void SetValueBrush(Brush valueBrush) { SetTextBrush(valueBrush); }

        public Font GetFont() { return Font; }

        public void SetFont(Font font) { Font = font; }
    }
}
