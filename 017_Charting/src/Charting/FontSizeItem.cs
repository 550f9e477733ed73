/*
 * A drop-down toolbar item that picks the pixel font size of a text or price-label drawing from a
 * fixed list of sizes. ThemeChanged loads a normal and a hover bitmap per size from the active
 * theme into the lookup tables. DefaultImage shows the icon for the tool's current size. GetItems
 * supplies the choices keyed by integer size, and CallBack applies the chosen one by replacing the
 * tool's font.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using com.TalnoNor.Trading.cache.Tools;

namespace Charting
{
    class FontSizeItem : ToolbarButtonBase, ISelectableItems, IComparer<Object>
    {
        private readonly string TooltipKeyM1 = "font_size";
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        protected readonly Dictionary<float, System.Drawing.Image> bitmapsBySize = new Dictionary<float, System.Drawing.Image>();
        protected readonly Dictionary<float, System.Drawing.Image> hoverBitmapsBySize = new Dictionary<float, System.Drawing.Image>();
        protected readonly Dictionary<float, System.Drawing.Image> iconsBySize = new Dictionary<float, System.Drawing.Image>();
        protected readonly Dictionary<float, System.Drawing.Image> iconHoverBitmapsBySize = new Dictionary<float, System.Drawing.Image>();
        /// <summary>
        /// The offered sizes, largest first; they are also the keys of the four bitmap tables.
        /// </summary>
        private readonly List<float> LocalList = new List<float>{16, 14, 12, 11, 10, 9, 8};
        private string imgKey = "h_chart.new_toolbar.drawbar.font_size.font_size_";
        public override Image DefaultImage
        {
            get
            {
                if (Chart != null)
                {
                    // The size is truncated, so 11.7 looks up 11; a size not in the list, such as
                    // 13, or any size before ThemeChanged has run, misses the table and the bitmap
                    // is fetched from the theme by name.
                    float key = (int)Chart.Tool.TextFont.Size;
                    if (!iconsBySize.ContainsKey(key)) return ThemeManager.Instance.ActiveTheme.GetBitmap(imgKey + key + ".png", false); else return iconsBySize[key];
                }
                return null;
            }
        }
        public override bool IsVisible
        {
            get
            {
                switch (Chart.Tool.ToolType)
                {
                    case DataCacheToolToolType.PriceLabel:
                    case DataCacheToolToolType.Text:
                        return true;
                }
                return false;
            }
        }

        public IEnumerable<KeyedImage> GetItems()
        {
            // Each item carries its size as a boxed int, which CallBack and Compare unbox.
            foreach (var item in LocalList)
                yield return new KeyedImage("drawbar.font_size.font_size_" + (int)item, (int)item);
        }
        public virtual void CallBack(Object item)
        {
            // A Font cannot be resized, so a new one is built keeping the family and setting the
            // chosen size in pixels.
            Chart.Tool.TextFont = new Font(Chart.Tool.TextFont.FontFamily, (int)item, GraphicsUnit.Pixel);
        }

        public override void ThemeChanged()
        {
            foreach (var item in LocalList)
            {
                string key = imgKey + item;
                // The same bitmap is stored as both button image and icon, unlike LineSizeItem,
                // which loads separate _icon files.
                bitmapsBySize[item] = iconsBySize[item] = ThemeManager.Instance.ActiveTheme.GetBitmap(key + ".png", false);
                hoverBitmapsBySize[item] = iconHoverBitmapsBySize[item] = ThemeManager.Instance.ActiveTheme.GetBitmap(key + "_hover.png", false);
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
