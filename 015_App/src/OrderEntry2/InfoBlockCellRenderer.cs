/*
 * Draws the title cell of the row keyed "OrderEntry.InfoBlock.After trade funds" with a 17-pixel
 * info icon after the title, and shows TooltipText when the mouse is over that icon. DrawCell
 * draws this only when TooltipText is non-empty. ProcessMouseMove recomputes a single hover flag
 * through IsIconHovered, and GetToolTipPrams reads that flag, so a move must be processed before
 * the tooltip query can return anything. GetIconBounds rebuilds the icon rectangle from the row's
 * first cell, and ThemeChanged reloads the icon and brush whenever the theme changes.
 */
using System;
using System.Drawing;
using System.Linq;
using Accounts;
using com.TalnoNor.Trading;
using QuickTableControls;
namespace OrderEntry2
{
    public class InfoBlockCellRenderer : ColumnHandler, IDisposable, IThemeListener
    {
        StringFormat textFormat;
        Image infoIcon;
        Brush textBrush;
        bool isIconHovered = false;

        public string TooltipText { get; set; }

        public InfoBlockCellRenderer()
        {
            // The default format is cloned so that the trimming and flag changes below leave the
            // shared instance untouched; Dispose releases this clone.
            textFormat = RenderResources.DefaultStringFormat.Clone() as StringFormat;
            textFormat.Trimming = StringTrimming.EllipsisCharacter;
            textFormat.FormatFlags = StringFormatFlags.LineLimit;

            // Loads the icon and brush once here so both exist before the first DrawCell call.
            ThemeChanged();
        }

        #region decorator implementation

        public void ThemeChanged()
        {
            var theme = AppContext2.Instance.ThemeColors;
            infoIcon = theme.GetBitmap("components.advanced_symbol_lookup.info_icon_default.png", false);
            textBrush = BrushFactory.CreateSolidBrush(theme.Colors.TableForeColor);
        }

        public override void DrawCell(Graphics gr, CellPaintEventArgs ev)
        {
            var item = ev.Item as QuickTableRow;

            if (item != null)
            {
                // For any other row, or with no tooltip text, the method returns without setting
                // Handled, which leaves the cell to the table's normal drawing.
                if (item.LocalizationKey != "OrderEntry.InfoBlock.After trade funds" || string.IsNullOrEmpty(TooltipText))
                    return;

                //title
                int columnValueIndex = 0;
                object valueUnused;
                var title = item.getColumnLabel(columnValueIndex, out valueUnused);
                             
                var titleSize = (int)gr.MeasureString(title, ev.Font).Width;
                // The icon is placed right after the title but clamped to the cell's last 17
                // pixels; for example, with Left 10, Right 200 and a title 250 wide, min(260, 183)
                // puts it at 183.
                var left = Math.Min(ev.Bounds.Left + titleSize, ev.Bounds.Right - 17);
                //icon
                var iconBounds = new Rectangle(left, ev.Bounds.Y + 3, 17, 17);

                //title
                gr.DrawImageUnscaledAndClipped(infoIcon, iconBounds);
                var textBounds = ev.Bounds;
                // The text area loses the icon's width, so a long title is cut with an ellipsis
                // instead of running under the icon.
                textBounds.Width -= iconBounds.Width;
                ev.Bounds = textBounds;
                gr.DrawString(title, ev.Font, textBrush, ev.Bounds, textFormat);

                // Tells the table the cell is already drawn, so its default drawing is skipped.
                ev.Handled = true;
            }
        }

        public Charting.TooltipInfo GetToolTipPrams(TableRow row)
        {
            Charting.TooltipInfo resultTT = null;
            // Returns null unless the icon is hovered and there is text to show; the tooltip is
            // anchored to the icon rectangle.
            if (isIconHovered && !string.IsNullOrEmpty(TooltipText))
            {
                resultTT = new Charting.TooltipInfo(TooltipText, AdvancedControls.TooltipPlacement.BOTTOM_RIGHT, GetIconBounds(row));
            }
            return resultTT;
        }

        public bool ProcessMouseEnter()
        {
            return false;
        }

        public bool ProcessMouseLeave()
        {
            return false;
        }

        public override bool ProcessMouseDown(TableRow row, System.Windows.Forms.MouseEventArgs e)
        {
            return false;
        }

        public bool ProcessMouseMove(TableRow row, Point lastMouseMove)
        {
            var prevHovered = isIconHovered;
            isIconHovered = IsIconHovered(row, lastMouseMove);
            // Returns true only on a change of hover state, for example false to true, so the
            // caller can repaint or update the tooltip just on transitions.
            return !(prevHovered == isIconHovered);
        }

        private bool IsIconHovered(TableRow row, Point mouseLocation)
        {
            if (row?.Item == null)
            {
                return false;
            }

            // The direct cast expects the row item to be a QuickTableRow, and throws an
            // InvalidCastException for any other item type.
            if (((QuickTableRow)row.Item).LocalizationKey != "OrderEntry.InfoBlock.After trade funds" || string.IsNullOrEmpty(TooltipText))
            {
                return false;
            }

            return GetIconBounds(row).Contains(mouseLocation);
        }

        private Rectangle GetIconBounds(TableRow row)
        {
            var titleCell = row.Cells[0, true].Bounds;
            // A negative inflate trims the table's spacing width from both the left and right
            // sides of the title cell.
            titleCell.Inflate(-row.Table.SpacingWidth, 0);
            var titleColumn = 0;
            object valueUnused;
            var title = ((QuickTableRow)row.Item).getColumnLabel(titleColumn, out valueUnused);

            var titleSize = System.Windows.Forms.TextRenderer.MeasureText(title, row.Table.Font).Width;
            // Uses the same clamp as DrawCell, so the icon never starts less than 17 pixels from
            // the cell's right edge.
            var left = Math.Min(titleCell.Left + titleSize, titleCell.Right - 17);

            return new Rectangle(left, titleCell.Y + 3, 17, 17);
        }

        #endregion

        #region IDisposable Support

        private bool disposed = false; // To detect redundant calls

        /// <summary>
        /// Releases the cloned string format and records that disposal happened.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing after the first.
            if (!disposed)
            {
                if (disposing)
                {
                    textFormat?.Dispose();
                }
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
