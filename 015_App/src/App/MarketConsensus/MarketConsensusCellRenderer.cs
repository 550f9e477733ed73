/*
 * Draws the single cell of a market consensus row. A two-pixel bar along the bottom fills in
 * proportion to the item's Probability, the percentage is drawn right-aligned, an info icon
 * follows the instrument name for expert-choice items, and the name fills the width that remains.
 * ProcessMouseMove stores hover flags for the icon and the value, and GetToolTipPrams reads them,
 * so tooltips follow the last mouse move. Colors come from the theme and from the
 * Properties/callBack pair, texts come from Localize, and isLong chooses the long or short variant
 * of colors, tooltip text and property key.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace App.MarketConsensus
{
    using GridRow = QuickTableControls.TableRow;
    /// <summary>
    /// Dynamic Cell formatter for use with the market consensus panel
    /// </summary>
    public class MarketConsensusCellRenderer : CellRendererBase, IDisposable, Resources.IThemeChangeable, ILocalizable, Resources.IPropertyHolder
    {
        /// <summary>
        /// Fixed at construction. It chooses the bar color, the tooltip format string and the
        /// property key.
        /// </summary>
        private bool isLong;
        /// <summary>
        /// Reloaded on each ThemeChanged call.
        /// </summary>
        private Image infoIcon;
        private Brush nameBrush;
        private Brush valueBrush;
        private Brush barBackgroundBrush;
        /// <summary>
        /// The only brush this renderer creates itself. The other three brushes come from
        /// BrushCache.
        /// </summary>
        private SolidBrush barBrush;
        private Color barColor;
        private StringFormat valueFormat;
        private StringFormat nameFormat;
        /// <summary>
        /// Set by Localize. The two tooltip texts are format strings whose {0} receives the
        /// formatted percentage.
        /// </summary>
        private string expertChoiceText;
        private string longTooltipText;
        private string shortTooltipText;
        private bool disposed;
        /// <summary>
        /// Set only by ProcessMouseMove and read by GetToolTipPrams.
        /// </summary>
        private bool isOverInfoIcon;
        private bool isOverValue;

        /// <summary>
        /// Color of the bar
        /// </summary>
        public System.Drawing.Color ForegroundColor
        {
            get
            {
                return barColor;
            }
            set
            {
                barColor = value;
                // A new SolidBrush is made on each set. The old one is disposed.
                var oldBrush = barBrush;
                barBrush = new SolidBrush(value);
                if (oldBrush != null)
                    oldBrush.Dispose();
            }
        }

        /// <summary>
        /// ThemeChanged and Localize run here, so brushes, icon and texts exist before the first
        /// DrawCell.
        /// </summary>
        public MarketConsensusCellRenderer(bool isLong)
        {
            this.isLong = isLong;

            // Cloned so that changing Trimming and flags does not alter the shared TextFormats
            // instances.
            valueFormat = TextFormats.RightCenter.Clone() as StringFormat;
            valueFormat.Trimming = StringTrimming.EllipsisCharacter;
            
            nameFormat = TextFormats.LeftCenter.Clone() as StringFormat;
            nameFormat.Trimming = StringTrimming.EllipsisCharacter;
            // LineLimit lays out only whole lines, so a name too tall for the cell is not drawn as
            // a half-cut line.
            nameFormat.FormatFlags = StringFormatFlags.LineLimit;

            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Sets the colors for Long and Short bar themes
        /// </summary>
        public void ThemeChanged()
        {
            // Re-reads every theme-dependent resource. It is called again when the theme changes.
            var theme = AppContext2.GetInstance().Theme;

            infoIcon = theme.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", DrawingSizeIndex.Size16x16);

            var colors  = theme.Colors;
            nameBrush          = Resources.BrushCache.GetBrush(colors.TableTotalForeColor);
            valueBrush         = Resources.BrushCache.GetBrush(colors.TableForeColor);
            barBackgroundBrush = Resources.BrushCache.GetBrush(colors.MarketConsensusPanel_ProgressBarBackgroundColor);

            // Goes through the ForegroundColor setter so the bar brush is rebuilt as well.
            if (isLong)
            {
                ForegroundColor = colors.MarketConsensusPanel_ProgressBarLongForegroundColor;
            }
            else
            {
                ForegroundColor = colors.MarketConsensusPanel_ProgressBarShortForegroundColor;
            }
        }

        public void Localize()
        {
            expertChoiceText = Resources.Localizer.GetString("panel.Algorithm.MarketConsensus.ExpertChoice");

            longTooltipText = Resources.Localizer.GetString("panel.Algorithm.MarketConsensus.PercentLongTooltip");
            shortTooltipText = Resources.Localizer.GetString("panel.Algorithm.MarketConsensus.PercentShortTooltip");
        }

        /// <summary>
        /// Items that are not MarketConsensusTopItem are skipped and Handled keeps its previous
        /// value.
        /// </summary>
        public void DrawCell(Graphics gr, CellArgs ev)
        {
            var data = ev.Item as MarketConsensusTopItem;
            if(data != null)
            {
                var item = data.ConsensusData;
                Rectangle bounds = ev.Bounds;

                // Probability is a percentage of the width. For example, width 200 and probability
                // 37.5 give 200 / 100 * 37.5 = 75 pixels.
                int barSize = (int)((double)bounds.Width / 100 * item.Probability);

                // Draw bar
                Rectangle formatArea = new Rectangle(bounds.X, bounds.Bottom - 2, bounds.Width, 2);
                // The filled part starts at the same left edge as the background strip and is
                // barSize wide.
                Rectangle rect = new Rectangle(formatArea.X, formatArea.Y, barSize, formatArea.Height);

                // Draw slider background
                gr.FillRectangle(barBackgroundBrush, formatArea);
                // The background is drawn first so the filled part paints over it.
                gr.FillRectangle(barBrush, rect);

                // Draw value text
                bounds.Height -= 2;

                // Dividing by 100 suits the P format, which multiplies by 100, so 37.5 becomes
                // 0.375 and prints as 37.5 percent. The number of decimals comes from
                // Utils.GetPrecision.
                double probablity = data.ConsensusData.Probability;
                string str = (probablity / 100).ToString(string.Format("P{0}", Utils.GetPrecision((decimal)probablity)));

                var valueSize = gr.MeasureString(str, ev.Font);
                var valueRectWidth = (int)valueSize.Width + 1;
                // Sized to the measured text plus one pixel and anchored to the right edge of the
                // cell.
                Rectangle valueRect = new Rectangle(bounds.Right - valueRectWidth, bounds.Y, valueRectWidth, bounds.Height);
                gr.DrawString(str, ev.Font, valueBrush, valueRect, valueFormat);
                // Shrinks the remaining area so the name cannot run under the value.
                bounds.Width -= valueRect.Width;

                if (item.IsExpertChoice)
                {
                    // Draw Expert Choice icon
                    var strTextSize = gr.MeasureString(item.Symbol.DisplayName, ev.Font);
                    // The icon sits 5 pixels after the name's measured width.
                    var getImageXLocation = (int)(bounds.Left + strTextSize.Width + 5);
                    // The icon is clamped so it never overlaps the value. For example, left 10,
                    // name width 80 and value left 120 give min(103, 95) = 95. With a name width
                    // of 150 the icon moves back to 103.
                    getImageXLocation = Math.Min(valueRect.Left - 17, getImageXLocation);

                    Rectangle imageRect = new Rectangle(getImageXLocation, bounds.Y + 3, 17, 17);
                    gr.DrawImageUnscaledAndClipped(infoIcon, imageRect);

                    // The name area loses the icon width so the ellipsis trimming leaves room for
                    // it.
                    bounds.Width -= imageRect.Width;
                }

                // Draw full instrument name
                gr.DrawString(item.Symbol.DisplayName, ev.Font, nameBrush, bounds, nameFormat);

                // Marks the cell as fully drawn here.
                ev.Handled = true;
            }
        }

        /// <summary>
        /// The icon takes priority over the value. When neither is hovered the result is null.
        /// </summary>
        public ToolTipParams GetToolTipPrams(GridRow row)
        {
            ToolTipParams tooltipParams = null;
            if (isOverInfoIcon)
            {
                tooltipParams = new ToolTipParams(expertChoiceText, ToolTipKind.Info, GetInfoIconBounds(row));
            }
            else if(isOverValue)
            {
                    // The cell's value must be a boxed double, which is what the item's getValue
                    // returns for column 0.
                    double value = (double)row.Cells[0, true].Value;
                    string str = (value / 100).ToString(string.Format("P{0}", Utils.GetPrecision((decimal)value)));

                    tooltipParams = new ToolTipParams(
                        string.Format(isLong ? longTooltipText : shortTooltipText, str),
                        ToolTipKind.Info,
                        GetValueBounds(row)
                    );
            }

            return tooltipParams;
        }

        /// <summary>
        /// Returning false leaves these mouse events unhandled by the renderer.
        /// </summary>
        public bool ProcessMouseEnter()
        {
            return false;
        }

        public bool ProcessMouseLeave()
        {
            return false;
        }

        public bool ProcessMouseDown(GridRow row, MouseEventArgs e)
        {
            return false;
        }

        /// <summary>
        /// Returns true only when the icon hover state changed. A change over the value alone
        /// returns false.
        /// </summary>
        public bool ProcessMouseMove(GridRow row, Point lastMouseMove)
        {
            var result     = isOverInfoIcon;
            isOverInfoIcon = IsMouseOverInfoIcon(row, lastMouseMove);
            isOverValue    = IsMouseOverValue(row, lastMouseMove);

            return result != isOverInfoIcon;
        }

        private bool IsMouseOverValue(GridRow row, Point mouseLocation)
        {
            var rect = GetValueBounds(row);
            return rect.Contains(mouseLocation);
        }

        /// <summary>
        /// Mirrors DrawCell's value placement on the padded cell bounds. The width is the formatted
        /// percentage measured with TextRenderer, plus one pixel, at the right edge.
        /// </summary>
        private Rectangle GetValueBounds(GridRow row)
        {
            var bounds = row.Cells[0, true].Bounds;
            bounds.Inflate(-row.Table.CellPadding, 0);

            double value = ((MarketConsensusTopItem)row.Item).ConsensusData.Probability;
            int tooltipWidth = TextRenderer.MeasureText((value / 100).ToString(string.Format("P{0}", Utils.GetPrecision((decimal)value))), row.Table.Font).Width + 1;

            return new Rectangle(bounds.Right - tooltipWidth, bounds.Top, tooltipWidth, bounds.Height);
        }

        /// <summary>
        /// Only expert-choice items have an icon to hit.
        /// </summary>
        private bool IsMouseOverInfoIcon(GridRow row, Point mouseLocation)
        {
            MarketConsensusTopItem data = row.Item as MarketConsensusTopItem;
            if (data != null)
            {
                if (data.ConsensusData.IsExpertChoice)
                {
                    var rect = GetInfoIconBounds(row);
                    return rect.Contains(mouseLocation);
                }
                return false;
            }
            return false;
        }

        private Rectangle GetInfoIconBounds(GridRow row)
        {
            var bounds = row.Cells[0, true].Bounds;
            bounds.Inflate(-row.Table.CellPadding, 0);

            Size tempName = TextRenderer.MeasureText(((MarketConsensusTopItem)row.Item).ConsensusData.Symbol.DisplayName, row.Table.Font);
            int valueWidth = GetValueBounds(row).Width;
            // Uses the same min rule as DrawCell, with the value rectangle's width taken from
            // GetValueBounds.
            int getImageXLocation = Math.Min(bounds.Left + tempName.Width + 5, bounds.Right - valueWidth - 17);

            return new Rectangle(getImageXLocation, bounds.Y + 3, 17, 17);
        }

        /// <summary>
        /// Disposes only what this renderer created: the bar brush and the two cloned formats.
        /// BrushCache brushes and the icon are left alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (barBrush != null)
                        barBrush.Dispose();
                    if (valueFormat != null)
                        valueFormat.Dispose();
                    if (nameFormat != null)
                        nameFormat.Dispose();
                }
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Exposes the bar color as an ARGB integer under the long or short key. callBack reads the
        /// same key back.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                ArrayList arrayList = new ArrayList();

                Resources.PropertyParam prtColorsParam = new Resources.PropertyParam((isLong ? "panel.Algorithm.MarketConsensus.TopLongSymbols" : "panel.Algorithm.MarketConsensus.TopShortSymbols"), ForegroundColor.ToArgb(), 2, "property.colors_param");
                arrayList.Add(prtColorsParam);
                    
                return arrayList;
            }
        }

        /// <summary>
        /// Applies the color only when the entry exists and holds an int. Anything else leaves the
        /// bar color unchanged.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            string s = isLong ? "panel.Algorithm.MarketConsensus.TopLongSymbols" : "panel.Algorithm.MarketConsensus.TopShortSymbols";
            var prtColorsParam = Resources.PropertyParam.Find(properties, s);
            if (prtColorsParam != null)
            {
                object obj = prtColorsParam.GetValue();
                if (obj is int)
                {
                    var argb = (int)obj;
                    ForegroundColor = Color.FromArgb(argb);
                }
            }
        }
    }
}
