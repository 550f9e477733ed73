using System;
using System.Collections.Generic;
using System.Drawing;

namespace Charting
{
    /// <summary>
    /// Drop-down of what the drawing's points stick to (DrawingTool.StickTo): the bars' open,
    /// close, high or low, or nothing - placed free hand. The order and the names are the chart
    /// parameters' anchor modes 0..4 ("chart.tools.open" ... "chart.tools.freehand"); the items
    /// are the 30 x 30 squares of the toolbar's free-hand menu.
    /// </summary>
    class DrawingToolbarFreeHandButton : ToolbarButtonBase, ISelectableItems, IComparer<Object>
    {
        private static readonly string[] Modes = { "open", "close", "high", "low", "free_hand" };
        private readonly Dictionary<int, Image> iconsByMode = new Dictionary<int, Image>();

        protected override string TooltipKey { get { return "free_hand"; } }

        public override Image DefaultImage
        {
            get
            {
                if (Chart == null)
                    return null;
                int mode = Chart.Tool.StickTo;
                return iconsByMode.TryGetValue(mode, out Image image) ? image : null;
            }
        }

        public IEnumerable<KeyedImage> GetItems()
        {
            for (int i = 0; i < Modes.Length; i++)
                yield return new KeyedImage("drawbar.free_hand.free_hand_" + Modes[i], i);
        }

        public void CallBack(Object item)
        {
            Chart.Tool.StickTo = (int)item;
        }

        public override void ThemeChanged()
        {
            for (int i = 0; i < Modes.Length; i++)
                iconsByMode[i] = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.new_toolbar.drawbar.free_hand.free_hand_" + Modes[i] + "_icon.png", false);
        }

        public int Compare(Object x, Object y)
        {
            return ((int)x).CompareTo((int)y);
        }
    }
}
