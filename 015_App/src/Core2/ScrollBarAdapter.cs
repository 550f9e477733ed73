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

        public __nfd92a0c8b7dc54b07567b03b.__nbf1d9d4b8f05fb0c5b39ebb0 Orientation { get; set; }
    }
}
