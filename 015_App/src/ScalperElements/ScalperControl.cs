/*
 * Builds a ladder view from a stack of renderers plus a position bar, lays them out top to bottom
 * and keeps each column's width as a fraction of the client width. InitRenderers creates the
 * high/low strip, the column header, the buy mouse-trading, price, size and sell mouse-trading
 * columns, the grid, the overlay, the trade buttons and the order panel, and LayoutRenderers gives
 * each its bounds. A column's Resized event leads to ResizeRendererWidth, which changes that
 * column's fraction, spreads the difference over the columns to its right and lays out again.
 * Properties saves the fractions as hidden ColumnCoeff_ items, and callBack restores them along
 * with the position bar settings.
 */
namespace ScalperElements
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.cache;
    using com.TalnoNor.Trading.controls.element;
    using com.TalnoNor.Trading.controls.element.Scalper.Renderers;
    using Controls2;
    using ViewMode = ScalperRenderers.CellFillMode;
    using PositionInfoControl = com.TalnoNor.Trading.controls.element.PositionInfoControl;
    using Core2;
    using Instruments2;
    using PositionInfo;
    using Resources;
    using Scalper;
    using ScalperRenderers;

    internal partial class ScalperControl : ScalperControlBase
    {
        /// <summary>
        /// Set by ProcessMouseMove while the pointer is over a position bar item; UpdateCursor then
        /// swaps in customCursor.
        /// </summary>
        private bool isMouseTraidingRendererHovered = false;

        /// <summary>
        /// Reloads and then rebuilds the tools of both mouse-trading columns, then hands the
        /// instrument to the position bar, when it exists, and to the order panel.
        /// </summary>
        public override Trading.Orders.IInstrument Instrument
        {
            set
            {
                base.Instrument = value;
                buyMouseTraidingRenderer.ReloadTools();
                sellMouseTraidingRenderer.ReloadTools();
                buyMouseTraidingRenderer.RebuildTools();
                sellMouseTraidingRenderer.RebuildTools();
                if (positionInfo != null)
                {
                    positionInfo.CurrentPosition = value;
                }
                newOrderRenderer.SetInstrument(value);
            }
        }

        /// <summary>
        /// Same reload and rebuild as for Instrument, then the account goes to the position bar
        /// when it exists.
        /// </summary>
        public override Account Account
        {
            get => base.Account;
            set
            {
                base.Account = value;
                buyMouseTraidingRenderer.ReloadTools();
                sellMouseTraidingRenderer.ReloadTools();
                buyMouseTraidingRenderer.RebuildTools();
                sellMouseTraidingRenderer.RebuildTools();
                if (positionInfo != null)
                {
                    positionInfo.Account = value;
                }
            }
        }

        /// <summary>
        /// Compact view is the size column's Compact fill mode; false selects Full.
        /// </summary>
        public bool IsCompactView
        {
            get => sizeRenderer.ViewMode == ViewMode.Compact;
            set
            {
                sizeRenderer.ViewMode = value ? ViewMode.Compact : ViewMode.Full;
                MarkDirty();
            }
        }

        public bool IsVolumeVisible
        {
            get => priceRenderer.IsVolumeVisible;
            set
            {
                priceRenderer.IsVolumeVisible = value;
                MarkDirty();
            }
        }

        public bool IsDomVisible
        {
            get => sizeRenderer.IsDomVisible;
            internal set
            {
                sizeRenderer.IsDomVisible = value;
                MarkDirty();
            }
        }

        /// <summary>
        /// Returns early when the value is unchanged, so no layout pass runs. Otherwise the
        /// high/low strip and the price header flag change together, and LayoutRenderers shifts
        /// everything below, because the strip's height becomes RowHeight or 0.
        /// </summary>
        public bool IsHeaderVisible
        {
            get => highLowRenderer.Visible;
            internal set
            {
                if (highLowRenderer.Visible == value)
                {
                    return;
                }
                highLowRenderer.Visible = value;
                priceRenderer.IsHeaderVisible = value;
                LayoutRenderers();
                MarkDirty();
                needsRepaint = true;
            }
        }

        public bool IsVolumeLabelVisible
        {
            get => priceRenderer.IsVolumeLabelVisible;
            internal set
            {
                priceRenderer.IsVolumeLabelVisible = value;
                MarkDirty();
            }
        }

        public bool IsLabelVisible
        {
            get => priceRenderer.IsLabelVisible;
            set
            {
                priceRenderer.IsLabelVisible = value;
                MarkDirty();
            }
        }

        protected override int AutoScrollDelay => autoScrollDelay;

        /// <summary>
        /// Converts the screen cursor position to client coordinates and tests it against the
        /// position bar area, so positionInfo must already exist.
        /// </summary>
        public bool IsCursorOutsideBar => !positionInfo.RenderArea.Contains(PointToClient(Cursor.Position));

        public bool IsMouseTradingEnabled
        {
            // Reports enabled only when both columns are in advanced mode.
            get => buyMouseTraidingRenderer.IsAdvancedMode && sellMouseTraidingRenderer.IsAdvancedMode;
            set
            {
                // Enabling is refused while the instrument does not allow new limit orders. Both
                // columns always change together, and then the cursor is updated.
                if (value == IsMouseTradingEnabled || (value && !ScalperParam.Instrument.IsAllowOrderType(GuiOrderType.NewLimit)))
                {
                    return;
                }
                buyMouseTraidingRenderer.IsAdvancedMode = sellMouseTraidingRenderer.IsAdvancedMode = value;
                UpdateCursor();
            }
        }

        public ScalperControl(
            VisualTradingController visualTradingController)
            : base(visualTradingController)
        {
        }

        /// <summary>
        /// The overlay is created before the mouse-trading columns because both receive it in their
        /// constructors; it is added to Renderers only after the grid.
        /// </summary>
        protected override void InitRenderers()
        {
            base.InitRenderers();
            positionInfo = new PositionInfoPanel(null);
            overlayRenderer = new VisualTradingOverlay();
            Renderers.Add(highLowRenderer = new HighLowRenderer(ColumnsRenderer, ScalperParam));
            Renderers.Add(headerRenderer = new HeaderRenderer());
            Renderers.Add(buyMouseTraidingRenderer = new MouseTradingRenderer(ColumnsRenderer, ScalperParam, MouseTraidingRendererType.Buy, visualTradingController, overlayRenderer));
            Renderers.Add(priceRenderer = new ScalperPriceRenderer(ColumnsRenderer, ScalperParam));
            Renderers.Add(sizeRenderer = new ScalperSizeRenderer(ColumnsRenderer, ScalperParam));
            Renderers.Add(sellMouseTraidingRenderer = new MouseTradingRenderer(ColumnsRenderer, ScalperParam, MouseTraidingRendererType.Sell, visualTradingController, overlayRenderer));

            // columnRenderers lists the four columns from left to right; LayoutRenderers assigns
            // widths in this order and gives the leftover pixels to the last entry.
            columnRenderers.AddRange(new ColumnRenderer[]
            {
                buyMouseTraidingRenderer,
                priceRenderer,
                sizeRenderer,
                sellMouseTraidingRenderer
            });

            // The ColumnRenderer constructor sets this flag to true, so the sell column at the end
            // is the only one left false.
            columnRenderers[columnRenderers.Count - 1].SpaceCoefficientNeg = false;

            foreach (ColumnRenderer columnRenderer in columnRenderers)
            {
                columnRenderer.Resized += ColumnOnResized;
            }

            // Each mouse-trading column gets a reference to the other one.
            buyMouseTraidingRenderer.scalperRenderer = sellMouseTraidingRenderer;
            sellMouseTraidingRenderer.scalperRenderer = buyMouseTraidingRenderer;
            headerRenderer.ColumnsContainer.Add(buyMouseTraidingRenderer);
            headerRenderer.ColumnsContainer.Add(priceRenderer);
            headerRenderer.ColumnsContainer.Add(sizeRenderer);
            headerRenderer.ColumnsContainer.Add(sellMouseTraidingRenderer);

            Renderers.Add(gridRenderer = new LadderGridRenderer(ScalperParam));
            // The grid highlights the buy, price and size columns but not the sell column.
            gridRenderer.HighlightedColumns.Add(buyMouseTraidingRenderer);
            gridRenderer.HighlightedColumns.Add(priceRenderer);
            gridRenderer.HighlightedColumns.Add(sizeRenderer);
            Renderers.Add(overlayRenderer);

            // The trade buttons draw their labels through the two mouse-trading columns.
            tradeButtonsRenderer = new TradeButtonsRenderer(ScalperParam, buyMouseTraidingRenderer, sellMouseTraidingRenderer);
            Renderers.Add(tradeButtonsRenderer);

            newOrderRenderer = new OrderPanelRenderer(this);
            Renderers.Add(newOrderRenderer);
        }

        private void ColumnOnResized(ResizeEventArgs args)
        {
            ResizeRendererWidth(args.Renderer, args.NewWidth);
        }

        /// <summary>
        /// Unhooks the Resized handlers and disposes the order panel before base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (ColumnRenderer columnRenderer in columnRenderers)
            {
                columnRenderer.Resized -= ColumnOnResized;
            }
            newOrderRenderer.Dispose();
            base.Dispose(disposing);
        }

        protected override void LayoutRenderers()
        {
            base.LayoutRenderers();
            // Vertical stack: the high/low strip sits at the top and has height 0 when hidden, the
            // position bar takes the bottom 30 pixels, the 19-pixel header goes below the strip,
            // and the grid fills the space between header and bar. The order panel covers
            // everything except the position bar's height.
            highLowRenderer.Bounds = new Rectangle(ClientRectangle.Left, ClientRectangle.Top, ClientRectangle.Width, highLowRenderer.Visible ? highLowRenderer.RowHeight : 0);
            positionInfo.RenderArea = new Rectangle(ClientRectangle.Left, ClientRectangle.Bottom - 30, ClientRectangle.Width + 1, 30);
            headerRenderer.Bounds = new Rectangle(ClientRectangle.Left, highLowRenderer.Bounds.Bottom, ClientRectangle.Width, 19);
            gridRenderer.Bounds = new Rectangle(ClientRectangle.Left, headerRenderer.Bounds.Bottom, ClientRectangle.Width, positionInfo.RenderArea.Top - headerRenderer.Bounds.Bottom);
            newOrderRenderer.Bounds = new Rectangle(ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width, ClientRectangle.Height - positionInfo.RenderArea.Height);
            // Fractions are equalized on the first layout only; afterwards the flag keeps later
            // layouts from resetting resized or restored widths.
            if (!mouseTraidingRenderersWidthsAssigned)
            {
                EqualizeMouseTradingRendererWidths();
                mouseTraidingRenderersWidthsAssigned = true;
            }
            // Every column except the last gets its fraction of the width, truncated, and the last
            // takes what is left, so the widths add up to the client width. Example: width 401
            // with four fractions of 0.25 gives 100, 100, 100 and 101.
            int x = 0;
            for (int i = 0; i < columnRenderers.Count; i++)
            {
                ColumnRenderer column = columnRenderers[i];
                int width = i != columnRenderers.Count - 1 ?
                    (int)(column.SpaceCoefficient * ClientRectangle.Width) :
                    ClientRectangle.Width - x;
                column.Bounds = new Rectangle(ClientRectangle.Left + x, headerRenderer.Bounds.Bottom, width, positionInfo.RenderArea.Top - headerRenderer.Bounds.Bottom);
                x += width;
            }

            // This must follow the loop, since it reads the price column height that the loop has
            // just assigned.
            ScalperParam.ViewportHeight = priceRenderer.Bounds.Height;
            overlayRenderer.Bounds = ClientRectangle;
        }

        /// <summary>
        /// Sets every column's fraction to 1 divided by the header's column count, which is 0.25
        /// for the four columns added in InitRenderers.
        /// </summary>
        private void EqualizeMouseTradingRendererWidths()
        {
            foreach (ColumnRenderer columnRenderer in columnRenderers)
            {
                columnRenderer.SpaceCoefficient = 1d / headerRenderer.ColumnsContainer.Count;
            }
        }

        /// <summary>
        /// The new width is held at a minimum of 20 pixels, or at the current width if the column
        /// is already narrower. The change in fraction is shared among the columns to the right in
        /// proportion to their fractions, the columns to the left stay as they are, and the total
        /// stays the same. Example: width 400, all fractions 0.25, price dragged to 60 pixels gives
        /// 0.15 and frees 0.10, so size and sell get 0.05 each and become 0.30. For the last column
        /// both loops are empty and the difference is not passed on.
        /// </summary>
        private void ResizeRendererWidth(ColumnRenderer renderer, int newWidth)
        {
            int minWidth = Math.Min(20, renderer.Bounds.Width);
            newWidth = Math.Max(newWidth, minWidth);
            double coeff = (double)newWidth / ClientRectangle.Width;
            int idx = columnRenderers.IndexOf(renderer) + 1;
            // Holds the old fraction minus the new one; it is negative when the column grows,
            // which takes space from the columns to the right.
            double oldWidth = renderer.SpaceCoefficient - coeff;
            renderer.SpaceCoefficient = coeff;
            double oldSumW = 0;
            for (int i = idx; i < columnRenderers.Count; i++)
            {
                oldSumW += columnRenderers[i].SpaceCoefficient;
            }
            for (int j = idx; j < columnRenderers.Count; j++)
            {
                columnRenderers[j].SpaceCoefficient += oldWidth * (columnRenderers[j].SpaceCoefficient / oldSumW);
            }
            LayoutRenderers();
        }

        /// <summary>
        /// The position bar is painted after the base drawing, so it lies on top in the bottom
        /// strip.
        /// </summary>
        public override void Draw(Graphics gr)
        {
            base.Draw(gr);
            positionInfo.Paint(gr);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            // This cursor is shown while the pointer is over a position bar item.
            customCursor = AppContext2.Instance.ThemeColors.GetCursor(AppContext2.Instance.ThemeColors.Chart_BilletHoverCursor);
            positionInfo?.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            positionInfo?.Localize();
        }

        protected override void InstanceOnTimer1BackgrEvent()
        {
            // The position bar refreshes its settings before the base timer work runs.
            positionInfo?.RefreshSettings();
            base.InstanceOnTimer1BackgrEvent();
        }

        protected override void ProcessMouseDown(MouseEventArgs e)
        {
            // A left click inside the position bar toggles its ticks and currency display and is
            // not passed on to base.
            if (e.Button == MouseButtons.Left && positionInfo != null && positionInfo.RenderArea.Contains(e.Location))
            {
                positionInfo.ToggleTicksCurrency(e);
            }
            else
            {
                base.ProcessMouseDown(e);
            }
        }

        protected override void ProcessMouseMove(MouseEventArgs e)
        {
            base.ProcessMouseMove(e);
            // The order panel receives every move, after base has handled it.
            newOrderRenderer.ProcessMouseMove(e);

            // Position bar hit testing is skipped while the pointer is on the order panel's arrow,
            // so the hover flag and tooltip keep their previous state there.
            if (positionInfo != null && !newOrderRenderer.ContainsPoint(e.X, e.Y))
            {
                PositionInfoControl.PositionInfoTypeEnum type = positionInfo.HitTestItem(e);
                if (type != PositionInfoControl.PositionInfoTypeEnum.None)
                {
                    isMouseTraidingRendererHovered = true;
                    // The tooltip key is built from the name of the hit item's enum value.
                    TooltipTypes.ToolTipR.Instance().SetToolTip(this, Charting.Localization2.Translate("PositionInfo." + type + "ToolTip"), true, false);
                }
                else
                {
                    isMouseTraidingRendererHovered = false;
                    TooltipTypes.ToolTipR.Instance().HideTooltip(this);
                }
            }
            // The delay is int.MaxValue while the pointer is over either mouse-trading column and
            // 5 elsewhere; AutoScrollDelay returns it.
            autoScrollDelay = buyMouseTraidingRenderer.Bounds.Contains(e.Location) ||
                              sellMouseTraidingRenderer.Bounds.Contains(e.Location) ? int.MaxValue : 5;
            if (ScalperParam != null)
            {
                // BilletRectangle is refreshed in screen coordinates on each move.
                ScalperParam.BilletRectangle = RectangleToScreen(Bounds);
            }
        }

        protected override void ProcessMouseLeave(EventArgs e)
        {
            positionInfo.ResetHover(e);
            base.ProcessMouseLeave(e);
        }

        protected override void UpdateCursor()
        {
            base.UpdateCursor();
            // The custom cursor overrides whatever base chose, but only while the hover flag is
            // set.
            if (isMouseTraidingRendererHovered)
            {
                Cursor = customCursor;
            }
        }

        /// <summary>
        /// Appends the position bar's items, each moved into the position bar separator group, and
        /// one hidden ColumnCoeff_ item per column that carries its fraction under its ColumnId.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                if (positionInfo != null)
                {
                    foreach (PropertyItem property in positionInfo.Properties)
                    {
                        string group = "#" + 5 + "#" + Charting.Localization2.Translate("property.SeparatorGroup.PositionBar");
                        property.Group = group;
                        properties.Add(property);
                    }
                }

                foreach (ColumnRenderer columnRenderer in columnRenderers)
                {
                    properties.Add(
                        new PropertyItem("ColumnCoeff_" + columnRenderer.ColumnId, columnRenderer.SpaceCoefficient, 1, "property.hidden"));
                }

                return properties;
            }
        }

        /// <summary>
        /// Handles the position bar first, then the column fractions and font item by item, and
        /// calls base last.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            if (positionInfo != null)
            {
                positionInfo.callBack(properties);
            }

            foreach (PropertyItem arg in properties)
            {
                if (arg.Name.StartsWith("ColumnCoeff_"))
                {
                    // Stripping the prefix gives the ColumnId. Unknown ids are ignored, and the
                    // value must be a boxed double, as Properties writes it.
                    string rendName = arg.Name.Replace("ColumnCoeff_", string.Empty);
                    ColumnRenderer column = columnRenderers.FirstOrDefault(col => col.ColumnId == rendName);
                    if (column != null)
                    {
                        column.SpaceCoefficient = (double)arg.Value;
                    }
                }
                else if (arg.Name.Contains("MainTextFont"))
                {
                    // Only a Font value is forwarded, and the same font goes to both mouse-trading
                    // columns.
                    if (arg.Value is Font font)
                    {
                        buyMouseTraidingRenderer.TextFont = font;
                        sellMouseTraidingRenderer.TextFont = font;
                    }
                }
            }

            base.callBack(properties);
        }
    }
}
