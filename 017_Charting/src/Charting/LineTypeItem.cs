/*
 * A drop-down toolbar item that sets the dash style of the selected drawing from six named styles.
 * ThemeChanged loads image, hover, icon and icon-hover bitmaps for each style name, and GetItems
 * offers the names. CallBack and DefaultImage convert between those names and the tool's integer
 * style index through two matching switch tables. DefaultImage indexes iconsByType directly, so
 * ThemeChanged must have run before it is read.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using com.TalnoNor.Trading.cache.Tools;

namespace Charting
{
    class LineTypeItem : ToolbarButtonBase, ISelectableItems, IComparer<Object>
    {
        private readonly string TooltipKeyM1 = "line_type";
        protected override string TooltipKey { get { return TooltipKeyM1; } }
        protected readonly Dictionary<string, System.Drawing.Image> bitmapsByType = new Dictionary<string, System.Drawing.Image>();
        protected readonly Dictionary<string, System.Drawing.Image> hoverBitmapsByType = new Dictionary<string, System.Drawing.Image>();
        protected readonly Dictionary<string, System.Drawing.Image> iconsByType = new Dictionary<string, System.Drawing.Image>();
        protected readonly Dictionary<string, System.Drawing.Image> iconHoverBitmapsByType = new Dictionary<string, System.Drawing.Image>();
        /// <summary>
        /// Each name is both a bitmap key suffix and a case in the two conversion switches, so
        /// adding a style means adding it to this list and to both switches.
        /// </summary>
        private readonly List<string> LocalList = new List<string>
        {
            "solid", 
            "dotline", 
            "isodot", 
            "shaped", 
            "shapeddot", 
            "shapeddoubledot"
        };
        /// <summary>
        /// StyleNameFromIndex always returns a name in LocalList, so once ThemeChanged has run this
        /// lookup cannot miss.
        /// </summary>
        public override Image DefaultImage { get { if (Chart == null) return null; return iconsByType[StyleNameFromIndex(Chart.Tool.LineType)]; } }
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
                yield return new KeyedImage("drawbar.line_type.line_type_" + item, item);
        }
        public virtual void CallBack(Object item)
        {
            // The item is the name string given by GetItems, turned back into the index the tool
            // stores.
            Chart.Tool.Style = StyleIndexFromName((string)item);
        }

        /// <summary>
        /// No name maps to index 1; an unknown name, or null, falls through to 0, the same index as
        /// solid.
        /// </summary>
        protected int StyleIndexFromName(string type)
        {
            switch (type)
            {
                case "solid":
                    return 0;
                case "dotline":
                    return 2;
                case "isodot":
                    return 3;
                case "shaped":
                    return 4;
                case "shapeddot":
                    return 5;
                case "shapeddoubledot":
                    return 6;
            }
            return 0;
        }
        /// <summary>
        /// Inverse of StyleIndexFromName; index 1 or any unlisted index maps to solid, so a round
        /// trip returns the same index only for 0 and 2 through 6.
        /// </summary>
        protected string StyleNameFromIndex(int type)
        {
            switch (type)
            {
                case 0:
                    return "solid";
                case 2:
                    return "dotline";
                case 3:
                    return "isodot";
                case 4:
                    return "shaped";
                case 5:
                    return "shapeddot";
                case 6:
                    return "shapeddoubledot";
            }
            return "solid";
        }
        public override void ThemeChanged()
        {
            foreach (var item in LocalList)
            {
                string key = "h_chart.new_toolbar.drawbar.line_type.line_type_" + item;
                bitmapsByType[item] = ThemeManager.Instance.ActiveTheme.GetBitmap(key + ".png", false);
                hoverBitmapsByType[item] = ThemeManager.Instance.ActiveTheme.GetBitmap(key + "_hover.png", false);
                iconsByType[item] = ThemeManager.Instance.ActiveTheme.GetBitmap(key + "_icon.png", false);
                iconHoverBitmapsByType[item] = ThemeManager.Instance.ActiveTheme.GetBitmap(key + "_icon_hover.png", false);
            }
        }


        #region IComparer<Object> Members

        public int Compare(Object x, Object y)
        {
            // Ordinal comparison of the style names; an item that is not a string throws
            // InvalidCastException.
            return string.CompareOrdinal((string) x, (string) y);
        }

        #endregion
    }
}
