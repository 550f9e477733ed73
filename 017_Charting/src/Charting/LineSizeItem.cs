/*
 * A drop-down toolbar item that sets the line width of the selected drawing from the widths 1, 2,
 * 4, 6, 8 and 10. ThemeChanged fills four lookup tables per width (image, hover, icon and icon
 * hover) from the active theme. DefaultImage maps the tool's current width onto a listed width and
 * shows its icon, so ThemeChanged has to run first or the lookup throws KeyNotFoundException.
 * GetItems and CallBack offer and apply the choices as boxed ints.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using com.TalnoNor.Trading.cache.Tools;

namespace Charting
{
    class LineSizeItem : ToolbarButtonBase, ISelectableItems, IComparer<Object>
    {
        private readonly string TooltipKeyM1 = "line_size";
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        protected readonly Dictionary<int, System.Drawing.Image> bitmapsBySize = new Dictionary<int, System.Drawing.Image>();
        protected readonly Dictionary<int, System.Drawing.Image> hoverBitmapsBySize = new Dictionary<int, System.Drawing.Image>();
        protected readonly Dictionary<int, System.Drawing.Image> iconsBySize = new Dictionary<int, System.Drawing.Image>();
        protected readonly Dictionary<int, System.Drawing.Image> iconHoverBitmapsBySize = new Dictionary<int, System.Drawing.Image>();
        private readonly List<int> LocalList = new List<int>{10, 8, 6, 4, 2, 1};
        /// <summary>
        /// Clamps to 1..10, then rounds odd widths above 1 up to the next even one, so every result
        /// is a LocalList key: 12 gives 10, 0 gives 1, 1 stays 1, 3 gives 4 and 9 gives 10.
        /// </summary>
        protected int NormalizeLineSize(int currentSize)
        {
            if (currentSize > 10)
                return 10;
            if (currentSize < 1)
                return 1;
            if (currentSize % 2 == 0 || currentSize == 1)
                return currentSize;
            return currentSize + 1;
        }
        public override Image DefaultImage { get { if (Chart == null) return null; int realSize = NormalizeLineSize(Chart.Tool.LineWidth); return iconsBySize[realSize]; } }
        /// <summary>
        /// Hidden for the same six tool types as LineTypeItem; any other type shows it.
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                switch (Chart.Tool.ToolType)
                {
                    case DataCacheToolToolType.InfoLine:
                    case DataCacheToolToolType.PPZ:
                    case DataCacheToolToolType.RegressionChanel:
                    case DataCacheToolToolType.Text:
                    case DataCacheToolToolType.TopBottomPattern:
                    case DataCacheToolToolType.PriceLabel:
                        return false;
                }
                return true;
            }
        }
        public IEnumerable<KeyedImage> GetItems()
        {
            foreach (var item in LocalList)
                yield return new KeyedImage("drawbar.line_size.line_size_" + item, item);
        }
        public virtual void CallBack(Object item)
        {
            // Unboxes the int stored by GetItems; an item of another type throws
            // InvalidCastException.
            Chart.Tool.LineWidth = (int)item;
        }


        public override void ThemeChanged()
        {
            foreach (var item in LocalList)
            {
                string key = "h_chart.new_toolbar.drawbar.line_size.line_size_" + item;
                bitmapsBySize[item] = ThemeManager.Instance.ActiveTheme.GetBitmap(key + ".png", false);
                hoverBitmapsBySize[item] = ThemeManager.Instance.ActiveTheme.GetBitmap(key + "_hover.png", false);
                iconsBySize[item] = ThemeManager.Instance.ActiveTheme.GetBitmap(key + "_icon.png", false);
                iconHoverBitmapsBySize[item] = ThemeManager.Instance.ActiveTheme.GetBitmap(key + "_icon_hover.png", false);
            }
        }

        #region IComparer<Object> Members

        public int Compare(Object x, Object y)
        {
            // Any null operand yields -1, even when both are null.
            if (x == null || y == null)
                return -1;
            return ((int)x).CompareTo((int)y);
        }

        #endregion

    }
}
