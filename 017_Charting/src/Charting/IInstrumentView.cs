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
    }
}
