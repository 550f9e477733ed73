using System.Collections.Generic;
using System.Drawing;

namespace AccountSelection
{
    /// <summary>
    /// What the grouped grid keeps about a cell (the cell's Tag): the text shown (and the text its
    /// group row shows), its own colours (Empty: the column's), and the last values of a cell drawn as
    /// a graph.
    /// </summary>
    public class CellInfo
    {
        public string Text { get; set; }
        public string GroupText { get; set; }
        public Color BackColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Empty;
        public Queue<double> History { get; } = new Queue<double>();
    }
}
