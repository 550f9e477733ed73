using System.Drawing;
using System.Windows.Forms;
using InstrumentDefinition = global::Trading.Orders.IInstrument;

namespace Charting
{
    /// <summary>
    /// The collapsible data-source box (CollapsibleDataSourcePanel) under the name the quote panel
    /// and the scalper create it by, with their names of its members.
    /// </summary>
    class InfoPresenter : CollapsibleDataSourcePanel
    {
        public InfoPresenter(Control parentControl) : base(parentControl)
        {
        }

        /// <summary>The box's rectangles, collapsed first (SetRectangles takes the expanded one first).</summary>
        public void SetBounds(Rectangle collapsedRectangle, Rectangle expandedRectangle) { SetRectangles(expandedRectangle, collapsedRectangle); }

        public bool IsExpanded() { return !IsCollapsed; }


        /// <summary>The action runs when the box needs redrawing (NeedUpdate).</summary>
        public void SetInvalidateCallback(System.Action callback) { NeedUpdate += callback; }
    }
}
