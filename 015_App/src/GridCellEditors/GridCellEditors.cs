/*
 * Supports grid cells and their painting. ColumnCells keeps one lazily created cell per column
 * index for a single table item and fills each new cell's text, value and group weight from that
 * item. ColumnSet collects distinct column indexes and hands them over in one batch. Three
 * IGridCellRenderer painters load theme bitmaps when built and again on each theme change, draw an
 * icon or button beside the cell text, and mark the paint event handled. SelectionState carries a
 * selected row, column and command mode.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using App.Grid;
using OrderEntry;
using BrokerModels;
using Theming;
using AppPaths;
using Forms2;
using ToolTips;
using TradingEnums;
using PositionModels;
using com.TalnoNor.Trading.util;
using CellPaintEventArgs = QuickTableControls.CellPaintEventArgs;
using GridRow = QuickTableControls.TableRow;
using IconKind = App.Runtime.ScaleMode;
using ToolTipParams = Charting.TooltipInfo;
using TooltipDirection = AdvancedControls.TooltipPlacement;
using BrushCache = ChartStyles.BrushCache;
using ColumnCell = QuickTableControls.QuickTableCell;
using PositionRow = Accounts.PositionRow;
using AlertRowBase = Accounts.TableItemBase;
using StopOrderInfo = OrderTypes.ProtectiveOrder;
// The rows a drag carries, as the panel factory joins them: the instrument (watchlist) row and the orders table row.
using InstrumentRow = Accounts.WatchlistItem;
using OrderRow = Accounts.OrderTableModel;


namespace GridCellEditors
{
   using static ITableItem2.TableItemExtensions;
   using Localization = global::Localization.Localizer;
   public partial class ColumnCells
   {
      /// <summary>
      /// Read from the item once in the constructor, and zero when the item is null. After that
      /// only ResizeColumns changes it, so it does not follow the dictionary's size.
      /// </summary>
      private int columnCount;

      /// <summary>
      /// A null item is allowed: cells can still be created and stored, but no labels are ever
      /// loaded into them.
      /// </summary>
      public ColumnCells(ITableItem item)
      {
         cells = new ConcurrentDictionary<int, ColumnCell>();
         gridItem = item;
         if (item != null)
            columnCount = item.ColumnCount();
      }

      /// <summary>
      /// IndexerName only sets the name other .NET languages see for this indexer ("Cell"); C#
      /// callers still use brackets.
      /// </summary>
      [IndexerName("Cell")]
      public ColumnCell this[int index,bool fill=true]
      {
         get
         {
            ColumnCell result;
            // On a miss the new cell is stored before LoadColumnLabel runs, because that method
            // reads the cell back through cells[columnIndex]. A cell first fetched with fill=false
            // stays cached blank, and later fetches with fill=true do not load its label.
            if (!cells.TryGetValue(index, out result))
            {
               cells[index] = result = new ColumnCell();
               if (gridItem!=null & fill)
                  LoadColumnLabel(index);
            }

            return result;
         }
      }

      public void SetCell(int index, ColumnCell cell)
      {
         cells[index] = cell;
      }

      public int ColumnCount
      {
         get { return columnCount; }
      }

      /// <summary>
      /// Linear scan by reference equality. When no cell matches, FirstOrDefault yields a default
      /// pair whose Key is 0, the same result as a match at column 0.
      /// </summary>
      public int IndexOfCell(ColumnCell cell)
      {
         return cells.FirstOrDefault(x => x.Value == cell).Key;
      }

      /// <summary>
      /// Requires a non-null gridItem, a non-null label and an existing cell at columnIndex, since
      /// the ConcurrentDictionary indexer throws on a missing key. A 40000-character label keeps
      /// its first 32000 characters. GroupValue becomes null when the item is not an AlertRowBase.
      /// </summary>
      public void LoadColumnLabel(int columnIndex)
      {
         object val;
         string label = gridItem.getColumnLabel(columnIndex, out val);
         if (label.Length > 32000)
            label = label.Substring(0, 32000);
         this.cells[columnIndex].Text = label;
         this.cells[columnIndex].Value = val;
         this.cells[columnIndex].GroupValue = (this.gridItem as AlertRowBase)?.GetGroupWeight(columnIndex);
      }

      public void ClearCellValues()
      {
         // Iterates over a snapshot list of the values. Only the formatted text and previous value
         // are cleared; Text and Value stay.
         foreach (ColumnCell cell in new List<ColumnCell>(cells.Values))
         {
            cell.FormattedText = null;
            cell.PreviousValue = null;
         }
      }

      /// <summary>
      /// Growing from 5 to 8 stores fresh blank cells at 5, 6 and 7 without loading labels,
      /// replacing any cells already there. Shrinking from 8 to 5 removes only 5, 6 and 7, so
      /// lazily created cells at or above the old count are left in place.
      /// </summary>
      public void ResizeColumns(int colCount)
      {
         if (columnCount < colCount)
            for (int i = columnCount; i < colCount; i++)
               SetCell(i, new ColumnCell());
         else if (columnCount > colCount)
         {
            for (int i = colCount; i < columnCount; i++)
               cells.TryRemove(i, out _);
         }

         columnCount = colCount;
      }

      /// <summary>
      /// Returns null when no cell matches. Dictionary enumeration order is unspecified, so with
      /// duplicate guids it is not defined which cell comes back.
      /// </summary>
      public ColumnCell FindCellByGuid(string guid)
      {
         return cells.FirstOrDefault(x => x.Value.Guid == guid).Value;
      }
   }

   /// <summary>
   /// Keeps distinct column indexes in the order they were first added. Enabled is not read by this
   /// class.
   /// </summary>
   public class ColumnSet
    {
        public bool Enabled = true;

        private List<int> columns = new List<int>();

        public bool HasColumns
        {
            get {return columns.Count > 0;}
        }

        public void AddColumn(int column)
        {
            if (!columns.Contains(column))
                columns.Add(column);
        }

        /// <summary>
        /// Hands over the collected columns and empties the set, so a second call without new
        /// AddColumn calls returns an empty array.
        /// </summary>
        public int[] TakeColumns()
        {
            int[] result = columns.ToArray();
            columns.Clear();
            return result;
        }
    }
    
    public class DelayIndicatorPainter : IGridCellRenderer, IDisposable
    {
        private Image indicatorImage;
        
        /// <summary>
        /// Gates only drawing the icon. GetToolTipPrams still reports the delay when this is false.
        /// </summary>
        private readonly bool allowDelay;

        /// <summary>
        /// Image width plus one pixel of gap, for example 13 for a 12-pixel image, and 0 while the
        /// theme supplies no image.
        /// </summary>
        public int IndicatorWidth
        {
            get
            {
                if (indicatorImage == null)
                    return 0;
                return indicatorImage.Width + 1;
            }
        }

        public DelayIndicatorPainter(bool allowDelay)
        {
            this.allowDelay = allowDelay;

            // Loading directly as well as on theme change means the image is there before the
            // first paint. Dispose removes an equal delegate, since delegates with the same target
            // and method compare equal.
            ThemeManager.GetInstance().AddThemeChangedHandler(new ThemeChangedHandler(LoadImage), true);
            LoadImage();
        }

        private void LoadImage()
        {
            indicatorImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap("common_icons.IndicatorDelays.png", IconKind.Standard);
        }

        public void DrawCell(Graphics gr, CellPaintEventArgs ev)
        {
            // Insets the cell by SpacingWidth on each side and one pixel top and bottom. A
            // 100-pixel cell with spacing 3 gives a 94-pixel text area.
            var cellRec = new Rectangle(ev.Bounds.X + ev.Table.SpacingWidth, ev.Bounds.Y + 1, ev.Bounds.Width - ev.Table.SpacingWidth * 2, ev.Bounds.Height - 2);

            if (allowDelay && CanDrawDelay(ev))
            {
                // The icon sits in the strip freed at the right and is centred vertically.
                cellRec.Width -= IndicatorWidth;
                gr.DrawImage(indicatorImage, cellRec.Right+1, cellRec.Y + (cellRec.Height - indicatorImage.Height) / 2);
            }

            gr.DrawString(ev.Cell.Text, ev.Font, ev.Brush, cellRec, ev.Format);
            // The paint event's bounds are replaced by the text-only rectangle, with the icon
            // strip excluded.
            ev.Bounds = cellRec;
            ev.Handled = true;
        }

        /// <summary>
        /// A positive delay gives the localized delay message with the minute count. Otherwise the
        /// general instrument tooltip is built, which includes the case of a null instrument passed
        /// to Utils.
        /// </summary>
        public ToolTipParams GetToolTipPrams(GridRow row)
        {
            if(row.Item == null)
                return null;

            var instrument = row.Item.GetCurrentInstrument();
            if (instrument != null && instrument.InstrumentDayInfo.GetInfo().GetValue(DayInfoField.DelayMinutes) > 0)
                return new ToolTipParams(Localization.GetString("general.DelayedforXXminutes", new string[] { instrument.InstrumentDayInfo.GetInfo().GetValue(DayInfoField.DelayMinutes).ToString() }, null), TooltipDirection.Center, Rectangle.Empty);

            return new ToolTipParams(Utils.GetInstrumentToolTip(instrument), TooltipDirection.Center, Rectangle.Empty);
        }

        /// <summary>
        /// None of the four mouse handlers react, because this painter has no interactive area.
        /// </summary>
        public bool ProcessMouseDown(GridRow row, MouseEventArgs e)
        {
            return false;
        }

        public bool ProcessMouseMove(GridRow row, Point lastMouseMove)
        {
            return false;
        }

        public bool ProcessMouseLeave()
        {
            return false;
        }

        public bool ProcessMouseEnter()
        {
            return false;
        }

        public void Dispose()
        {
            ThemeManager.GetInstance().RemoveThemeChangedHandler(new ThemeChangedHandler(LoadImage));
        }

        /// <summary>
        /// Measures the width from ev.Bounds before the icon is subtracted, and it must be strictly
        /// greater than IndicatorWidth. A 13-pixel width with a 12-pixel image fails, so only the
        /// text is drawn.
        /// </summary>
        public bool CanDrawDelay(CellPaintEventArgs ev)
        {
            var instrument = ev.Item.GetCurrentInstrument();
            var width = ev.Bounds.Width - ev.Table.SpacingWidth * 2;
            return instrument != null && instrument.InstrumentDayInfo.GetInfo().GetValue(DayInfoField.DelayMinutes) > 0 && indicatorImage != null && width > indicatorImage.Width + 1;
        }
    }

    public class TrailingStopPainter : IGridCellRenderer, IDisposable
    {
        private Image defaultImage;

        private Image selectedImage;

        public TrailingStopPainter()
        {
            ThemeManager.GetInstance().AddThemeChangedHandler(new ThemeChangedHandler(LoadImages), true);
            LoadImages();
        }

        public void LoadImages()
        {
            defaultImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap("common_icons.saved_orders_trailing_stop_default.png", IconKind.Standard);
            selectedImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap("common_icons.saved_orders_trailing_stop_selected.png", IconKind.Standard);
        }

        public void DrawCell(Graphics gr, CellPaintEventArgs ev)
        {
            // Works from ev.Cell.Bounds, not ev.Bounds, and leaves ev.Bounds unchanged.
            var cellRec = new Rectangle(ev.Cell.Bounds.X + ev.Table.SpacingWidth, ev.Cell.Bounds.Y + 1, ev.Cell.Bounds.Width - ev.Table.SpacingWidth * 2, ev.Cell.Bounds.Height - 2);
            // Selected rows get the selected variant of the icon.
            var image = ev.Table.SelectedRows.Contains(ev.Item) ? selectedImage : defaultImage;

            // The icon goes at the left edge, and the text rectangle then shifts right and narrows
            // by the image width plus one.
            if (IsTrStopEnabled(ev.Item) && image != null && cellRec.Width > image.Width + 1)
            {
                gr.DrawImage(image, cellRec.X + 1,
                    cellRec.Y + (cellRec.Height - image.Height) / 2);

                cellRec.Width -= image.Width + 1;
                cellRec.X += image.Width + 1;
            }

            gr.DrawString(ev.Cell.Text, ev.Font, ev.Brush, cellRec, ev.Format);
            ev.Handled = true;
        }

        public ToolTipParams GetToolTipPrams(GridRow row)
        {
            return null;
        }

        public bool ProcessMouseDown(GridRow row, MouseEventArgs e)
        {
            return false;
        }

        public bool ProcessMouseMove(GridRow row, Point lastMouseMove)
        {
            return false;
        }

        public bool ProcessMouseLeave()
        {
            return false;
        }

        public bool ProcessMouseEnter()
        {
            return false;
        }

        public void Dispose()
        {
            ThemeManager.GetInstance().RemoveThemeChangedHandler(new ThemeChangedHandler(LoadImages));
        }

        /// <summary>
        /// Each of the three row kinds has its own test. The instrument row needs a trailing-stop
        /// order with a non-NaN offset. The order row compares the raw order type with 10034. The
        /// position row needs a trailing stop-loss whose offset is not -1. Any other item gives
        /// false.
        /// </summary>
        protected virtual bool IsTrStopEnabled(ITableItem tableItem)
        {
            if (tableItem is InstrumentRow)
            {
                var order = ((InstrumentRow)tableItem).Order;
                return order != null
                        && order.GetOrderType() == OrderKind.TrailingStop
                        && !double.IsNaN(order.TrailingOffset);
            }

            if (tableItem is OrderRow)
            {
                var order = ((OrderRow)tableItem).CurrentOrder;
                if (order != null)
                {
                    var order1 = order.GetOrder();
                    return order1 != null && order1.OrderType == 10034;
                }
                return false;
            }

            if (tableItem is PositionRow)
            {
                StopOrderInfo order = ((PositionRow)tableItem).Position?.StopLossOrder;
                return order != null
                        && order.OrderType == OrderKind.TrailingStop
                        && order.TrailingOffset != -1;
            }

            return false;
        }
    }

    /// <summary>
    /// Paints a 16-pixel button at the cell's right edge. In the default mode it appears only on
    /// selected rows. When isPersistent is set, it appears only in the cell under the pointer while
    /// the pointer is inside the grid.
    /// </summary>
    public class ButtonPainter : IGridCellRenderer, IDisposable
    {
        private Brush fillBrush;
        private Brush hoverFillBrush;
        private Color fillColor = Color.Empty;
        private Color hoverFillColor = Color.Empty;

        /// <summary>
        /// Shown only while the pointer is over the button and the text is non-empty.
        /// </summary>
        public string ToolTipText;

        private readonly string normalImageKey;

        private readonly string hoverImageKey;

        private Image normalImage;
        private Image hoverImage;

        /// <summary>
        /// isHovered means the pointer is within buttonBounds. isMouseInside spans from
        /// ProcessMouseEnter to ProcessMouseLeave.
        /// </summary>
        public bool isHovered;
        private bool isMouseInside;
        public bool isPersistent;

        private Point lastMousePosition;
        /// <summary>
        /// One rectangle shared by every row this instance paints. It holds whatever the latest
        /// DrawImage computed, and all hit tests use it.
        /// </summary>
        private Rectangle buttonBounds;

        private bool isActive;

        /// <summary>
        /// Setting the colour also caches its brush. Until it is set the brush stays null and
        /// DrawCell skips the fill.
        /// </summary>
        public Color FillColor
        {
            get { return fillColor; }
            set
            {
                fillColor = value;
                fillBrush = BrushCache.GetBrush(fillColor);
            }
        }

        /// <summary>
        /// Despite the name, this brush colours the text of the hovered persistent cell, not a
        /// fill.
        /// </summary>
        public Color HoverFillColor
        {
            get { return hoverFillColor; }
            set
            {
                hoverFillColor = value;
                hoverFillBrush = BrushCache.GetBrush(hoverFillColor);
            }
        }

        /// <summary>
        /// Raised with the row and the button rectangle when a click lands on the button.
        /// </summary>
        public event Action<GridRow, Rectangle> AdditionClicked;

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        public ButtonPainter(string normalStateImageKey, string hoverStateImageKey)
        {
            lastMousePosition = Point.Empty;
            buttonBounds = Rectangle.Empty;

            normalImageKey = normalStateImageKey;
            hoverImageKey = hoverStateImageKey;

            ThemeManager.GetInstance().AddThemeChangedHandler(new ThemeChangedHandler(LoadImages), true);
            LoadImages();
        }

        public void LoadImages()
        {
            if (normalImageKey != null)
                normalImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap(normalImageKey, IconKind.Standard);
            if (hoverImageKey != null)
                hoverImage = ThemeManager.GetInstance().ActiveTheme.GetBitmap(hoverImageKey, IconKind.Standard);
        }

        public virtual void DrawCell(Graphics gr, CellPaintEventArgs ev)
        {
            if (!ev.Table.SelectedRows.Contains(ev.Item) && !isPersistent)
                return;

            // In persistent mode the last recorded pointer position must fall in this cell and the
            // pointer must be inside the grid.
            if (isPersistent && !(ev.Cell.Bounds.Contains(lastMousePosition) && isMouseInside))
                return;

            if (isPersistent && fillBrush != null)
            {
                gr.FillRectangle(fillBrush, ev.Cell.Bounds);
            }

            // DrawImage must run before DrawText, because the text width is computed from the
            // buttonBounds that DrawImage sets.
            DrawImage(gr, ev);

            DrawText(gr, ev);

            ev.Handled = true;
        }

        /// <summary>
        /// Returns true only when someone subscribes to AdditionClicked and the click falls within
        /// the last painted button.
        /// </summary>
        public virtual bool ProcessMouseDown(GridRow row, MouseEventArgs e)
        {
            var result = false;

            if (AdditionClicked != null && buttonBounds.Contains(e.Location))
            {
                result = true;
                AdditionClicked(row, buttonBounds);
            }

            return result;
        }

        /// <summary>
        /// Records the pointer position for persistent painting and reports whether the hover state
        /// flipped.
        /// </summary>
        public virtual bool ProcessMouseMove(GridRow row, Point lastMouseMove)
        {
            var lastState = isHovered;
            isHovered = buttonBounds.Contains(lastMouseMove);
            lastMousePosition = lastMouseMove;
            return lastState != isHovered;
        }

        public virtual ToolTipParams GetToolTipPrams(GridRow row)
        {
            return isHovered && !string.IsNullOrEmpty(ToolTipText) ? new ToolTipParams(ToolTipText, TooltipDirection.Left, buttonBounds) : null;
        }

        /// <summary>
        /// Both enter and leave always return true. Leave also clears the hover state.
        /// </summary>
        public virtual bool ProcessMouseEnter()
        {
            isMouseInside = true;
            return true;
        }

        public virtual bool ProcessMouseLeave()
        {
            isHovered = isMouseInside = false;
            return true;
        }

        public virtual void Dispose()
        {
            ThemeManager.GetInstance().RemoveThemeChangedHandler(new ThemeChangedHandler(LoadImages));
        }

        protected virtual void DrawImage(Graphics gr, CellPaintEventArgs ev)
        {
            var image = isHovered ? hoverImage : normalImage;
            // The button's right edge comes from ev.Bounds, while its top and height come from
            // ev.Cell.Bounds.
            buttonBounds = new Rectangle(ev.Bounds.Right - 16, ev.Cell.Bounds.Y, 16, ev.Cell.Bounds.Height);

            if (image != null)
                gr.DrawImage(image, ThemeManager.CenterRectangle(buttonBounds, image.Size));
        }

        protected virtual void DrawText(Graphics gr, CellPaintEventArgs ev)
        {
            // Width is the cell width minus the part right of the button's left edge, minus
            // spacing. A cell at X 0 that is 100 wide, with spacing 3 and the button at 84, gives
            // text from 3 to 84, a width of 81.
            var textRectangle = new Rectangle(ev.Cell.Bounds.X + ev.Table.SpacingWidth, ev.Cell.Bounds.Y + 1,
                ev.Cell.Bounds.Width - (ev.Cell.Bounds.Right - buttonBounds.Left) - ev.Table.SpacingWidth, ev.Cell.Bounds.Height - 2);

            Brush textColor = ev.Brush;

            if (hoverFillBrush != null && isPersistent && isMouseInside && ev.Cell.Bounds.Contains(lastMousePosition))
                textColor = hoverFillBrush;

                gr.DrawString(ev.Cell.Text, ev.Font, textColor, textRectangle, ev.Format);
            
        }

        /// <summary>
        /// Tests against the last painted button rectangle, which may belong to a different row
        /// than the one under the pointer.
        /// </summary>
        public bool IsOverAdditionButton(MouseEventArgs e)
        {
            return buttonBounds.Contains(e.Location);
        }
    }
    
    /// <summary>
    /// Row and Column start at -1, outside any valid index, and the mode starts as DetailsOnly.
    /// </summary>
    public class SelectionState
    {
        public bool IsSelected;
        public GridCommand Mode = GridCommand.DetailsOnly;
        public int Row = -1;
        public int Column = -1;
    }

}
