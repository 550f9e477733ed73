using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Charting
{
    /// <summary>
    /// Drop-down of a line drawing's ends: plain, an arrow head at the second point, or arrow
    /// heads at both ends. The arrow head is the arrow line's own (a 5 x 5 arrow cap on the
    /// line's border pen). Shown for line drawings only.
    /// </summary>
    class DrawingToolbarLineEndTypeButton : ToolbarButtonBase, ISelectableItems, IComparer<Object>
    {
        private static readonly string[] Ends = { "none", "end", "both" };
        private readonly Dictionary<string, Image> iconsByEnd = new Dictionary<string, Image>();

        protected override string TooltipKey { get { return "line_end_type"; } }

        public override bool IsVisible { get { return Chart != null && Chart.Tool is ChartTools.LineTool; } }

        public override Image DefaultImage
        {
            get
            {
                if (Chart == null)
                    return null;
                return iconsByEnd.TryGetValue(CurrentEnd(Chart.Tool.BorderPen), out Image image) ? image : null;
            }
        }

        private static string CurrentEnd(Pen pen)
        {
            if (pen == null || pen.EndCap != LineCap.Custom)
                return "none";
            return pen.StartCap == LineCap.Custom ? "both" : "end";
        }

        public IEnumerable<KeyedImage> GetItems()
        {
            foreach (string end in Ends)
                yield return new KeyedImage("drawbar.line_end.line_end_" + end, end);
        }

        public void CallBack(Object item)
        {
            Pen pen = Chart.Tool.BorderPen;
            if (pen == null)
                return;
            string end = (string)item;
            if (end == "none")
            {
                pen.StartCap = LineCap.Flat;
                pen.EndCap = LineCap.Flat;
            }
            else
            {
                pen.CustomEndCap = new AdjustableArrowCap(5, 5);
                if (end == "both")
                    pen.CustomStartCap = new AdjustableArrowCap(5, 5);
                else
                    pen.StartCap = LineCap.Flat;
            }
        }

        public override void ThemeChanged()
        {
            foreach (string end in Ends)
                iconsByEnd[end] = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.new_toolbar.drawbar.line_end.line_end_" + end + "_icon.png", false);
        }

        public int Compare(Object x, Object y)
        {
            return string.CompareOrdinal((string)x, (string)y);
        }
    }
}
