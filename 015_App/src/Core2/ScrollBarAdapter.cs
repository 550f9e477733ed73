using System;
using System.Windows.Forms;

namespace Core2
{
    /// <summary>
    /// The program's themed vertical scroll bar (App.Runtime.TextBoxScrollBar) as the tables and grids put it
    /// in place of their own (the grouped grid, the depth and option-chain tables, the SL/TP manager): they set
    /// its range themselves and listen to it through these setters and subscriptions.
    /// </summary>
    public class ScrollBarAdapter : App.Runtime.TextBoxScrollBar
    {
        public void SetMinimum(int value) { Minimum = value; }
        public void SetMaximum(int value) { Maximum = value; }
        public void SetSmallChange(int value) { SmallChange = value; }
        public void SetLargeChange(int value) { LargeChange = value; }

        /// <summary>The user scrolled (drag, arrows, wheel): the bar's Scrolled event.</summary>
        public void AddScrollHandler(ScrollEventHandler handler)
        {
            Scrolled += handler;
        }

        public void RemoveScrollHandler(ScrollEventHandler handler)
        {
            Scrolled -= handler;
        }

        /// <summary>The bar's value changed, by the user or by code: its ScrollValueChanged event.</summary>
        public void SubscribeValueChanged(EventHandler handler)
        {
            ScrollValueChanged += handler;
        }

        /// <summary>
        /// The bar's orientation, as the option chain's designer sets it (hashed, declared as called). The bar is the
        /// program's vertical scroll bar (a VScrollBar), so Vertical is what it already is; it is kept, not applied.
        /// </summary>
        public void __nf838ee172ab2c5a613b6066b(__nfd92a0c8b7dc54b07567b03b.__nbf1d9d4b8f05fb0c5b39ebb0 orientation) { Orientation = orientation; }

        public __nfd92a0c8b7dc54b07567b03b.__nbf1d9d4b8f05fb0c5b39ebb0 Orientation { get; private set; }
    }
}
