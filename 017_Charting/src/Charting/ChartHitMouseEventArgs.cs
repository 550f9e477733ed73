/*
 * Mouse event arguments that also carry the chart window found by the hit test, plus flags that
 * handlers set. AdvancedChartBase builds one in HitTestMouse and passes it to each window manager,
 * then reads NeedRedraw after mouse moves.
 */
using System.Windows.Forms;

namespace Charting
{
    public partial class ChartHitMouseEventArgs : MouseEventArgs
    {
        public ChartHitMouseEventArgs(ChartWindow ww, MouseEventArgs ev) : base(ev.Button, ev.Clicks, ev.X, ev.Y, ev.Delta)
        {
            CursorInObject = ww;
        }

        #region Fields

        public bool CursorChanged { get; set; }
        public ChartWindow CursorInObject { get; set; }
        protected internal bool eventValid;
        // The window under the mouse (CursorInObject) and the redraw request (NeedRedraw), under the
        // names the renderers use.
        protected internal ChartWindow eventWindow => CursorInObject;
        protected internal bool fat;
        public bool Handled { get; set; }
        public bool IsToolActivityUpdated { get; set; }
        protected internal bool mgrHandled;
        public bool NeedRedraw { get; set; }
        /// <summary>
        /// needRepaint and needUpdate are both aliases of NeedRedraw, so setting any one of the
        /// three sets them all.
        /// </summary>
        protected internal bool needRepaint { get => NeedRedraw; set => NeedRedraw = value; }
        protected internal bool needUpdate { get => NeedRedraw; set => NeedRedraw = value; }
        public bool OverButton { get; set; }
        public bool SkipRender { get; set; }
        public bool UpdateCrossHair { get; set; }

        #endregion
    }
}
