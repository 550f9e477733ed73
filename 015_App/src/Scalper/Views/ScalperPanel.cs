/*
 * Lays out and wires a scalper view as a vertical stack of renderers: a high/low header, a column
 * header, four resizable columns (buy trading, price, size, sell trading) with a grid beneath, an
 * overlay, a buy/sell bar layer and a position-info strip at the bottom. InitRenderers creates and
 * links them; LayoutRenderers places them from the client rectangle, giving each column a share of
 * the width kept in its _ColumnWidth. ResizeColumn changes one share and spreads the difference
 * over the columns to its right. The position strip is not a child renderer, so this class paints,
 * hit-tests, updates and themes it itself. Properties and callBack save and restore the column
 * shares as hidden entries alongside the strip's settings.
 */
using System; 
using System.Drawing; 
using System.Collections; 
using System.Windows.Forms; 
using System.Collections.Generic; 
using System.Linq;
using App.Scalper;
using App.Scalper.Rendering;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element.Scalper.Renderers; 
using com.TalnoNor.Trading.util; 
using OrderEntry2;
using Trading.PositionInfo;

namespace Scalper.Views
{
    internal partial class ScalperPanel : ScalperControlBase
    { 
        /// <summary>
        /// After the base stores the instrument, both trading renderers reload their orders before
        /// rebuilding their tools; the position strip follows only once it has been created.
        /// </summary>
        public override Calendar.Instrument2 Instruement
        {
            set
            {
                base.Instruement = value;
                _mouseBuyTraidingRenderer.ReloadOrders();
                _mouseSellTraidingRenderer.ReloadOrders();
                _mouseBuyTraidingRenderer.RebuildTools();
                _mouseSellTraidingRenderer.RebuildTools();

                if (_positionRenderer != null)
                    _positionRenderer.CurrentPosition = value;
            }
        }

        /// <summary>
        /// Runs the same refresh sequence as Instruement, for an account change.
        /// </summary>
        public override Account Account
        {
            get => base.Account;
            set
            {
                base.Account = value;
                _mouseBuyTraidingRenderer.ReloadOrders();
                _mouseSellTraidingRenderer.ReloadOrders();
                _mouseBuyTraidingRenderer.RebuildTools();
                _mouseSellTraidingRenderer.RebuildTools();

                if (_positionRenderer != null)
                    _positionRenderer.Account = value;
            }
        }

        /// <summary>
        /// Buy and Sell are the only two modes set here; false selects Sell.
        /// </summary>
        public bool IsBuyOrdering
        {
            get => _sizeRenderer.Mode == FullCellsMode.Buy;
            set
            {
                _sizeRenderer.Mode = value ? FullCellsMode.Buy : FullCellsMode.Sell;
                MarkNeedsRender();
            }
        }

        public bool ShowLevels
        {
            get => _priceRenderer.ShowLevels;
            set
            {
                _priceRenderer.ShowLevels = value;
                MarkNeedsRender();
            }
        }

        public bool ShowTotals
        {
            get => _sizeRenderer.ShowTotals;
            internal set
            {
                _sizeRenderer.ShowTotals = value;
                MarkNeedsRender();
            }
        }

        /// <summary>
        /// Returns early when unchanged; otherwise toggles the high/low header and the price header
        /// together and relays out at once, because the header's height sets the top of every area
        /// below it.
        /// </summary>
        public bool IsHeaderVisible
        {
            get { return _highLowRenderer.IsVisible; }
            internal set
            {
                if (_highLowRenderer.IsVisible == value)
                    return; 

                _highLowRenderer.IsVisible = value;

                _priceRenderer.ShowHeader = value;
                LayoutRenderers(); 

                MarkNeedsRender();
                _layoutDirty = true;
            }
        }

        public bool ShowGrid
        {
            get => _priceRenderer.ShowGrid;
            internal set
            {
                _priceRenderer.ShowGrid = value;
                MarkNeedsRender();
            }
        }

        public bool ShowLabels
        {
            get => _priceRenderer.ShowLabels;
            set
            {
                _priceRenderer.ShowLabels = value;
                MarkNeedsRender();
            }
        }

        /// <summary>
        /// Set in ProcessMouseMove: int.MaxValue while the mouse is over either trading column, 5
        /// elsewhere.
        /// </summary>
        protected override int AutoScrollDelay => _scrolDelay; 

        /// <summary>
        /// Tests against the position strip's bounds, so _positionRenderer must exist before this
        /// is read.
        /// </summary>
        public bool IsCursorOutside => !_positionRenderer._Bounds.Contains(PointToClient(Cursor.Position));

        /// <summary>
        /// Reads true only when both trading renderers are in stop mode.
        /// </summary>
        public bool IsTradingEnabled
        {
            get => _mouseBuyTraidingRenderer.IsStopMode && _mouseSellTraidingRenderer.IsStopMode;
            set
            {
                // Setting the current value does nothing; enabling is refused when the trading
                // system does not allow that order type or when the application is in fake mode,
                // while disabling always goes through.
                if (value == IsTradingEnabled || value && !Display.TradingSystem.IsAllowOrderType(10073) || value && ApplicationState.IsFakeMode())
                    return;

                _mouseBuyTraidingRenderer.IsStopMode = _mouseSellTraidingRenderer.IsStopMode = value;

                UpdateCursor(); 
            }
        }

        /// <summary>
        /// _ColumnFields keeps the resizable columns in left-to-right order, which LayoutRenderers
        /// and ResizeColumn rely on.
        /// </summary>
        public ScalperPanel(VisualTradingController visualTradingController) : base(visualTradingController)
        {
            _ColumnFields = new List<ResizableBarBase>();
        }

        #region Renderers

        protected override void InitRenderers()
        {
            base.InitRenderers(); 

            // Kept outside _Children; Draw paints it and the mouse handlers hit-test it directly.
            _positionRenderer = new PositionInfoPanel(null); 
            _visualTradingOverlay = new VisualTradingOverlay(); 

            this._Children.Add(_highLowRenderer = new HighLowRenderer(_orderBook, Display)); 

            this._Children.Add(_colHost = new HeaderRenderer());

            // Both trading renderers share theScalpSetup and the single overlay created above,
            // which is added as a child only later.
            this._Children.Add(_mouseBuyTraidingRenderer =
                new MouseTradingRenderer(_orderBook, Display, MouseTraidingRendererType.Buy, theScalpSetup, _visualTradingOverlay));

            this._Children.Add(_priceRenderer = new PriceRenderer(_orderBook, Display));

            this._Children.Add(_sizeRenderer = new ScalperSizeRenderer(_orderBook, Display));

            this._Children.Add(_mouseSellTraidingRenderer =
                new MouseTradingRenderer(_orderBook, Display, MouseTraidingRendererType.Sell, theScalpSetup, _visualTradingOverlay));

            // This order is the layout order: buy, price, size, sell.
            this._ColumnFields.AddRange(new ResizableBarBase[] { _mouseBuyTraidingRenderer, _priceRenderer, _sizeRenderer, _mouseSellTraidingRenderer });

            // The last column draws no separator.
            _ColumnFields[_ColumnFields.Count - 1].DrawSeparator = false; 
            foreach (ResizableBarBase column in _ColumnFields)
            {
                column.ResizeRequested += OnResizeRequested;
            }

            // The two trading renderers refer to each other as horizontal neighbours.
            _mouseBuyTraidingRenderer.HorizontalNeighbour = _mouseSellTraidingRenderer;
            _mouseSellTraidingRenderer.HorizontalNeighbour = _mouseBuyTraidingRenderer;

            _colHost._Columns.Add(_mouseBuyTraidingRenderer);
            _colHost._Columns.Add(_priceRenderer);
            _colHost._Columns.Add(_sizeRenderer);
            _colHost._Columns.Add(_mouseSellTraidingRenderer);

            // The grid covers only the first three columns; the sell column is not added to it.
            this._Children.Add(_gridRenderer = new GridRenderer(Display));
            _gridRenderer._Columns.Add(_mouseBuyTraidingRenderer);
            _gridRenderer._Columns.Add(_priceRenderer);
            _gridRenderer._Columns.Add(_sizeRenderer);

            this._Children.Add(_visualTradingOverlay); 
            _buySellBarLayer = new BuySellBarLayer(Display, _mouseBuyTraidingRenderer, _mouseSellTraidingRenderer);
            this._Children.Add(_buySellBarLayer);
        }

        private void OnResizeRequested(ResizeEventArgs args)
        {
            ResizeColumn(args.Renderer, args.NewWidth);
        }

        #endregion Renderers

        /// <summary>
        /// Detaches the resize handlers added in InitRenderers before the base disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            foreach (ResizableBarBase column in _ColumnFields)
            {
                column.ResizeRequested -= OnResizeRequested;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Stacks the areas from top to bottom: the high/low header (height 0 when hidden), a 19 px
        /// column header, the columns and grid, then a 30 px position strip at the bottom, one
        /// pixel wider than the client area.
        /// </summary>
        protected override void LayoutRenderers()
        {
            base.LayoutRenderers(); 

            this._highLowRenderer.ControlBounds = new Rectangle(ClientRectangle.Left, ClientRectangle.Top,
                ClientRectangle.Width, _highLowRenderer.IsVisible ? _highLowRenderer.RowHeight : 0); 

            this._positionRenderer._Bounds = new Rectangle(ClientRectangle.Left, (ClientRectangle.Bottom - 30),
                (ClientRectangle.Width + 1), 30);

            this._colHost.ControlBounds = new Rectangle(ClientRectangle.Left, this._highLowRenderer.ControlBounds.Bottom,
                ClientRectangle.Width, 19);
            this._gridRenderer.ControlBounds = new Rectangle(ClientRectangle.Left, this._colHost.ControlBounds.Bottom,
                ClientRectangle.Width, (this._positionRenderer._Bounds.Top - this._colHost.ControlBounds.Bottom));

            // Shares start equal only on the first layout, e.g. 0.25 each for four columns; a
            // later callBack can overwrite them with saved values.
            if (!_coeffsInited)
            {
                InitCoeffs(); 
                _coeffsInited = true; 
            }

            int left = 0; 
            for (int i = 0; i < _ColumnFields.Count; i++)
            {
                ResizableBarBase listRend = _ColumnFields[i]; 
                // Each column but the last gets its share truncated to int, and the last takes the
                // remainder, so the row always fills the width. At 401 px with four shares of
                // 0.25, the widths are 100, 100, 100 and 101.
                int width = (i == _ColumnFields.Count - 1) ? ClientRectangle.Width - left : (int)(listRend._ColumnWidth * ClientRectangle.Width); 

                listRend.ControlBounds = new Rectangle(ClientRectangle.Left + left, _colHost.ControlBounds.Bottom, width,
                    _positionRenderer._Bounds.Top - _colHost.ControlBounds.Bottom); 

                left += width; 
            }

            // The price column's height is the visible height used by Display.
            Display.VisibleHeight = this._priceRenderer.ControlBounds.Height; 
            this._visualTradingOverlay.ControlBounds = ClientRectangle; 
        }

        /// <summary>
        /// Divides by the header's column count, which is four, matching _ColumnFields.
        /// </summary>
        private void InitCoeffs()
        {
            foreach (ResizableBarBase column in _ColumnFields)
            {
                column._ColumnWidth = 1.0 / _colHost._Columns.Count;
            }
        }

        /// <summary>
        /// Sets one column's share from a pixel width and spreads the change over the columns to
        /// its right in proportion to their shares, so the total stays the same.
        /// </summary>
        private void ResizeColumn(ResizableBarBase renderer, int newWidth)
        {
            // The width never drops below the smaller of 20 and the current width: asking for 5 px
            // on a 100 px column gives 20, and on a 10 px column gives 10.
            newWidth = Math.Max(newWidth, Math.Min(20, renderer.ControlBounds.Width));

            double newPercentage = (double)newWidth / ClientRectangle.Width;
            int index = _ColumnFields.IndexOf(renderer) + 1;

            // Example at 400 px with four shares of 0.25: resizing the first column to 150 gives
            // 0.375 and a delta of -0.125.
            double delta = renderer._ColumnWidth - newPercentage;
            renderer._ColumnWidth = newPercentage;

            double sumOfTheRightSide = 0;
            for (int i = index; i < _ColumnFields.Count; i++)
                sumOfTheRightSide += _ColumnFields[i]._ColumnWidth;

            // Continuing the example, the right side sums to 0.75, so each of the three columns
            // loses 0.125 × (0.25 / 0.75) ≈ 0.0417 and ends at about 0.2083. When the last column
            // is resized, nothing lies to its right, and the next layout gives it the remaining
            // width anyway.
            for (int i = index; i < _ColumnFields.Count; i++)
                _ColumnFields[i]._ColumnWidth += delta * (_ColumnFields[i]._ColumnWidth / sumOfTheRightSide);


            LayoutRenderers();
        }

        /// <summary>
        /// The position strip is painted after the base, so it sits on top.
        /// </summary>
        public override void Draw(Graphics gr)
        { 
            base.Draw(gr);

            _positionRenderer.Paint(gr);
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // Stored for UpdateCursor, which shows it while an icon in the strip is hovered.
            _positionCursor = AppContext2.ThemeManager.Current2().ThemePalette.GetCursor(AppContext2.ThemeManager.Current2().ThemePalette.Chart_BilletHoverCursor);
            
            if (_positionRenderer != null)
                _positionRenderer.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
           
            if (_positionRenderer != null)
                _positionRenderer.Localize();
        }

        /// <summary>
        /// Position data is refreshed before the base's timer work.
        /// </summary>
        protected override void InstanceOnTimer1BackgrEvent()
        {
            if (_positionRenderer != null)
                _positionRenderer.UpdateData();

            base.InstanceOnTimer1BackgrEvent();
        }

        /// <summary>
        /// A left click inside the position strip goes only to the strip; any other click goes to
        /// the base.
        /// </summary>
        protected override void ProcessMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || this._positionRenderer == null || !this._positionRenderer._Bounds.Contains(e.Location))
            {
                base.ProcessMouseDown(e);
                return; 
            }

            this._positionRenderer.ToggleByClick(e);
        }

        protected override void ProcessMouseMove(MouseEventArgs e)
        {
            base.ProcessMouseMove(e); 

            // highlight position info icon tooltips
            if (_positionRenderer != null)
            {
                // A state of 0 means no icon is hovered; any other state shows the tooltip whose
                // key is "PositionInfo." + state + "ToolTip".
                com.TalnoNor.Trading.controls.element.PositionInfoControl.PositionInfoTypeEnum state = _positionRenderer.GetHoveredType(e);

                if ((int)state != 0)
                {
                    // Makes UpdateCursor switch to the position cursor.
                    _needCheckCursor = true; 
                    AppSettings.ToolTipHelper.ToolTipService().ShowTooltip(this, Localization.Localizer.GetString("PositionInfo." + state + "ToolTip"), true, false);
                }
                else
                {
                    _needCheckCursor = false; 
                    AppSettings.ToolTipHelper.ToolTipService().HideTooltip(this);
                    AppSettings.ToolTipHelper.ToolTipService().HideTooltipImmediately(); 
                }
            }

            // Auto-scroll is held off over the trading columns by making the delay int.MaxValue.
            _scrolDelay = _mouseBuyTraidingRenderer.ControlBounds.Contains(e.Location) || _mouseSellTraidingRenderer.ControlBounds.Contains(e.Location) ? 
                int.MaxValue : 
                5;
            
            // The screen bounds are refreshed on each move.
            if (Display != null)
                Display.ScreenBounds = this.RectangleToScreen(this.ClientRectangle); 
        }

        protected override void ProcessMouseLeave(EventArgs e)
        {
            // Unlike the other handlers, this does not check for null, so the strip must exist.
            this._positionRenderer.ClearHover(e);
            base.ProcessMouseLeave(e);
        }

        protected override void UpdateCursor()
        {
            base.UpdateCursor(); 

            // Applied after the base so the position cursor wins while an icon is hovered.
            if (_needCheckCursor)
                Cursor = _positionCursor;
        }

        public override ArrayList Properties
        {
            get
            {
                // Starts from the base list, then appends the strip's entries and one hidden entry
                // per column.
                ArrayList resultProperties = base.Properties;

                // position widget properties
                if (_positionRenderer != null)
                {
                    foreach (DynProperty property in _positionRenderer.Properties)
                    {
                        string multyButtonSeparator = "#5#" + Localization.Localizer.GetString("property.SeparatorGroup.PositionBar");

                        // Every strip entry is moved into the position-bar group before being
                        // added.
                        property.SeparatorGroup = multyButtonSeparator;
                        resultProperties.Add(property); 
                    }
                }
                
                foreach (var field in _ColumnFields)
                {
                    // Each share is saved under "ColumnCoeff_" plus the column's ColumnId;
                    // callBack matches on the same key.
                    resultProperties.Add(new DynProperty("ColumnCoeff_" + field.ColumnId, field._ColumnWidth, 1, "property.hidden")); 
                }

                return resultProperties; 
            }
        }

        public override void callBack(ArrayList properties)
        {
            // The strip reads its own entries before the loop, and the base handles the list last.
            if (this._positionRenderer != null)
                this._positionRenderer.callBack(properties);

            foreach (DynProperty property in properties)
            {
                if (property.Name.StartsWith("ColumnCoeff_"))
                {
                    // Stripping the prefix gives back the ColumnId; an unknown id is ignored.
                    string rendName = property.Name.Replace("ColumnCoeff_", string.Empty);
                    ResizableBarBase colRend = this._ColumnFields.FirstOrDefault(col => col.ColumnId == rendName);

                    // The value is cast straight to double, so a saved share must come back as a
                    // double.
                    if (colRend != null) colRend._ColumnWidth = (double)property.Value;
                }
                else
                {
                    // Any entry whose name contains MainTextFont goes to both trading renderers,
                    // but only when its value is a Font object.
                    if (property.Name.Contains("MainTextFont"))
                    {
                        Font f = property.Value as Font;

                        if (f != null)
                        {
                            _mouseBuyTraidingRenderer._TextFont = f;
                            _mouseSellTraidingRenderer._TextFont = f; 
                        }
                    }
                }
            }

            base.callBack(properties); 
        }
    }
}
