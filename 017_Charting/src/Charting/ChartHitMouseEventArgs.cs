using System.Windows.Forms;

namespace Charting
{
    public partial class ChartHitMouseEventArgs : MouseEventArgs
    {
        /// <summary>
        /// The hovered window is kept alongside copies of the original mouse data.
        /// </summary>
        public ChartHitMouseEventArgs(ChartWindow ww, MouseEventArgs ev) : base(ev.Button, ev.Clicks, ev.X, ev.Y, ev.Delta)
        {
            CursorInObject = ww;
        }

    }
}
