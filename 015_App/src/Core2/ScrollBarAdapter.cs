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

        public ScrollBarTypes.Orientation Orientation { get; set; }
    }
}
