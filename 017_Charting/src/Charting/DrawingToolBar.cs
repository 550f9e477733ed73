/*
 * Draws a floating toolbar over the chart for the single selected drawing and handles mouse input
 * on it. Each Draw refreshes the selection and computes the allowed area from the price-scale
 * layout and the time scale. It then lays out a dragger and the visible buttons in a row,
 * recording each button's rectangle and each open sub-menu item's rectangle. The mouse handlers
 * hit-test those recorded rectangles, so input always uses the last layout. A move sets hover and
 * tooltip state. A press grabs the dragger, applies a menu choice, toggles a menu or runs a button
 * action. A drag stores a new position that is saved and restored through hidden X/Y properties.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ChartStyles;
using com.TalnoNor.Trading.cache.Tools;
using DrawingToolbarMenuItem = Charting.KeyedImage;
// The toolbar's buttons are the drawing-toolbar items (ToolbarButtonBase and its kinds: a
// button with a state, one with a colour, one with a drop-down of items).
using DrawingToolbarButton = Charting.ToolbarButtonBase;
using DrawingToolbarCheckButton = Charting.IStateful;
using DraggableToolbarButton = Charting.IColored;
using DrawingToolbarMenuButton = Charting.ISelectableItems;
using DrawingToolbarDeleteButton = Charting.RemoveItem;
using DrawingToolbarChangeLineTypeButton = Charting.LineTypeItem;
using DrawingToolbarChangeLineWidthButton = Charting.LineSizeItem;
using DrawingToolbarPropertiesButton = Charting.SettingsItem;
using DrawingToolbarChangeColorButton = Charting.StrikeColorItem;
using DrawingToolbarFillButton = Charting.FillColorItem;


namespace Charting
{
    public partial class DrawingToolBar : ChartIndicatorBase
    {
        protected AdvancedChartControl _chart;
        protected ChartDrawing _window;
        public bool IsCanHaveToolTip;

        protected List<DrawingToolbarButton> _buttons;
        /// <summary>
        /// Rebuilt on every layout and keyed by the drawn rectangle; a lookup tests the point
        /// against each key in turn.
        /// </summary>
        protected Dictionary<Rectangle, DrawingToolbarButton> _availableButtons = new Dictionary<Rectangle, DrawingToolbarButton>();
        protected Dictionary<Rectangle, DrawingToolbarMenuItem> _availableMenuItems = new Dictionary<Rectangle, DrawingToolbarMenuItem>();
        /// <summary>
        /// Tool types for which IsActive hides the toolbar even when that drawing is selected.
        /// </summary>
        protected List<DataCacheToolToolType> _hiddenTools = new List<DataCacheToolToolType>();

        private DrawingToolbarButton _hoverButton;
        private DrawingToolbarMenuItem _activeMenuItem;
        private string _currentTooltip;

        /// <summary>
        /// Stored toolbar position. -1 means not yet placed, and GetDrawingToolbarPosition then
        /// picks the default placement.
        /// </summary>
        private int _currentMenuButtonY = -1;
        private int _currentMenuButtonX = -1;

        /// <summary>
        /// True from a left press on the dragger until the next mouse-up; while set, moves
        /// reposition the toolbar instead of hit-testing.
        /// </summary>
        private bool _isDraggerCatched;
        /// <summary>
        /// Offset of the press inside the dragger, so the toolbar does not jump to put its corner
        /// under the cursor.
        /// </summary>
        private Point _draggerCatchedCoordinates;
        /// <summary>
        /// The drop-down button whose sub-menu is open, or null; only one menu is open at a time.
        /// </summary>
        private DrawingToolbarMenuButton _currentMenu;

        private Rectangle _draggerCoordinates = Rectangle.Empty;
        private Rectangle _currentMenuCoordinates = Rectangle.Empty;
        private Rectangle _drawingToolbarCoordinates = Rectangle.Empty;
        private Rectangle _drawingRectangle = Rectangle.Empty;

        private Image _menuTriangle;
        private Image _drawerIconToolbar;

        private SolidBrush _activeHoverBrush;
        private SolidBrush _activeDefaultBrush;
        private SolidBrush _hoverBrush;
        private SolidBrush _defaultBrush;

        /// <summary>
        /// Active only for exactly one selected drawing whose tool type is not in _hiddenTools.
        /// </summary>
        protected virtual bool IsActive => _window?.Tool != null && !_hiddenTools.Contains(_window.Tool.Type);

        public DrawingToolBar(AdvancedChartControl chart)
        {
            _chart = chart;
            _buttons = new List<DrawingToolbarButton>();
            // Runs in the base constructor, so overrides execute before any derived constructor
            // body and cannot rely on derived fields yet.
            RegisterButtons();
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            // The selection must be refreshed before layout, because LayoutToolbar decides
            // visibility through IsActive.
            UpdateTools();

            LayoutToolbar(gr, windowsContainer);

            base.Draw(gr, window, windowsContainer, advParams);
        }

        protected void LayoutToolbar(Graphics gr, ChartWindowManager windowsContainer)
        {
            // Cleared first so a menu from the previous frame stops catching clicks unless
            // DrawButtonSubMenu draws it again.
            _currentMenuCoordinates = Rectangle.Empty;

            int xAxisHeight = GetXScaleHeight(windowsContainer);
            var advChartPriceScaleLayout = GetPriceScaleLayoutInfo(gr);

            // The allowed area starts at the price-scale width and spans the layout width minus
            // both axis widths, down to the time scale's top. For example, width 800, left axis 0
            // and price scale 60 give x=60, width 740.
            _drawingRectangle = new Rectangle(advChartPriceScaleLayout.PriceScaleWidth, windowsContainer.LayoutRect.Location.Y, windowsContainer.LayoutRect.Width - advChartPriceScaleLayout.LeftAxisWidth - advChartPriceScaleLayout.PriceScaleWidth, xAxisHeight);

            // The hit-test maps are emptied every frame, so an inactive toolbar has no clickable
            // areas.
            _availableButtons.Clear();
            _availableMenuItems.Clear();

            if (!IsActive)
            {
                CloseMenu();
                return;
            }

            var availableButtons = _buttons.Where(button => button.IsVisible).ToList();
            // Each button takes 30 pixels plus a 1-pixel gap. The dragger width comes from the
            // previous layout, so the first frame counts 0. Three buttons and a 10-pixel dragger
            // give 103.
            var drawingToolbarWidth = 31 * availableButtons.Count + _draggerCoordinates.Width;
            var drawingToolbarSize = new Size(drawingToolbarWidth, 30);
            var drawerControlLocation = GetDrawingToolbarPosition(drawingToolbarSize);

            // Buttons are placed left to right, each draw returning the next free x.
            int xLocation = DrawDrager(gr, drawerControlLocation);
            foreach (var button in availableButtons)
            {
                xLocation = DrawButton(button, gr, new Point(xLocation, drawerControlLocation.Y));
            }

            _drawingToolbarCoordinates = new Rectangle(drawerControlLocation, drawingToolbarSize);
        }

        private int DrawDrager(Graphics gr, Point location)
        {
            _draggerCoordinates = new Rectangle(location.X, location.Y, _drawerIconToolbar.Width, _drawerIconToolbar.Height);
            gr.FillRectangle(_defaultBrush, _draggerCoordinates);
            gr.DrawImageUnscaled(_drawerIconToolbar, location.X, location.Y);
            return location.X + _drawerIconToolbar.Width + 1;
        }

        private int DrawButton(DrawingToolbarButton btn, Graphics gr, Point location)
        {
            var isHoverBtn = _hoverButton == btn;
            var btnCoords = new Rectangle(location.X, location.Y, 30, 30);

            var isChecked = false;
            var toolBarMenuButton = btn as DrawingToolbarCheckButton;
            // Stateful buttons use the active brushes and their checked image while State is true.
            if (toolBarMenuButton != null)
            {
                isChecked = toolBarMenuButton.State;
            }

            Brush backgroundBrush;
            if (isChecked)
            {
                backgroundBrush = isHoverBtn ? _activeHoverBrush : _activeDefaultBrush;
            }
            else
            {
                backgroundBrush = isHoverBtn ? _hoverBrush : _defaultBrush;
            }

            gr.FillRectangle(backgroundBrush, btnCoords);

            var btnImage = isChecked ? btn.CheckedImage : btn.DefaultImage;

            if (btnImage != null)
            {
                gr.DrawImage(btnImage, btnCoords);
            }

            // Coloured buttons get a 3-pixel strip of their current colour along the bottom edge.
            var draddableToolbarButton = btn as DraggableToolbarButton;
            if (draddableToolbarButton != null)
            {
                using (var brush = new SolidBrush(draddableToolbarButton.Color))
                {
                    gr.FillRectangle(brush, new Rectangle(location.X, location.Y + 30 - 3, 30, 3));
                }
            }

            if (btn is DrawingToolbarMenuButton)
            {
                gr.DrawImageUnscaled(_menuTriangle, location.X + 30 - _menuTriangle.Height, location.Y + 30 - _menuTriangle.Width);
            }

            // The open menu is drawn with its owner button so it can align to that button's
            // rectangle.
            if (btn == _currentMenu)
            {
                DrawButtonSubMenu(_currentMenu, gr, btnCoords);
            }

            // Records the rectangle for GetButton; the returned x leaves a 1-pixel gap.
            _availableButtons[btnCoords] = btn;
            return location.X + 30 + 1;
        }

        private void DrawButtonSubMenu(DrawingToolbarMenuButton menuButton, Graphics gr, Rectangle buttonCoords)
        {
            if (menuButton == null)
            {
                return;
            }

            var availableMenuItems = menuButton.GetItems().ToList();

            int width;
            int height;
            // Here width is each item's vertical size and height its horizontal size: free-hand
            // items are 30×30, all others 60 wide by 20 tall.
            if (menuButton is DrawingToolbarFreeHandButton)
            {
                width = height = 30;
            }
            else
            {
                width = 20;
                height = 60;
            }

            // Items stack vertically with 1-pixel gaps: four 20-tall items give 4×21 = 84 pixels.
            var menuHeight = availableMenuItems.Count * (width + 1);

            // The menu opens above the button with an 8-pixel gap. If that would start above 0, it
            // opens below instead, and the order is reversed so the same item stays next to the
            // button.
            var buttonMenuTop = buttonCoords.Y - menuHeight - 8;
            var isMenuUp = false;
            if (buttonMenuTop < 0)
            {
                buttonMenuTop = buttonCoords.Y + 30 + 1 + 8;
                availableMenuItems.Reverse();
                isMenuUp = true;
            }

            // The pointer sits at the button's horizontal centre on the menu's near side.
            DrawMenuTriangle(gr, buttonCoords.X + 15, isMenuUp ? buttonMenuTop : buttonCoords.Y - 5, isMenuUp);


            // Centres the menu on the 30-pixel button: a 60-wide menu starts 15 pixels to its
            // left.
            var buttonMenuLeft = buttonCoords.X - (height - 30) / 2;
            var menuItemCoordY = buttonMenuTop;
            foreach (var menuItem in availableMenuItems)
            {
                // The item under the cursor is highlighted when Compare returns 0 against the
                // hovered item's value.
                var active = menuButton.Compare(menuItem.ItemValue, _activeMenuItem?.ItemValue) == 0;
                var fileName = "h_chart.new_toolbar." + menuItem.IconFileName + ".png";
                var buttonBounds = new Rectangle(buttonMenuLeft, menuItemCoordY, height, width);
                gr.FillRectangle(active ? _hoverBrush : _defaultBrush, buttonBounds);
                gr.DrawImage(ThemeManager.Instance.ActiveTheme.GetBitmap(fileName, false), buttonBounds);
                menuItemCoordY += width + 1;
                _availableMenuItems[buttonBounds] = menuItem;
            }

            // These bounds join the toolbar's in IsOverToolbar, so clicks on menu items reach
            // ProcessMouseDown.
            _currentMenuCoordinates = new Rectangle(buttonMenuLeft, buttonMenuTop, height, menuHeight);
        }

        private void DrawMenuTriangle(Graphics gr, int buttonCenter, int topPoint, bool isUp)
        {
            var triangleSideLength = 4;
            var menuTriangle = new GraphicsPath();

            if (isUp)
            {
                menuTriangle.AddLine(buttonCenter - triangleSideLength, topPoint, buttonCenter + triangleSideLength, topPoint);
                menuTriangle.AddLine(buttonCenter + triangleSideLength, topPoint, buttonCenter, topPoint - 5);
                menuTriangle.AddLine(buttonCenter, topPoint - 5, buttonCenter - triangleSideLength, topPoint);
            }
            else
            {
                menuTriangle.AddLine(buttonCenter - triangleSideLength, topPoint - 5, buttonCenter + triangleSideLength, topPoint - 5);
                menuTriangle.AddLine(buttonCenter + triangleSideLength, topPoint - 5, buttonCenter, topPoint);
                menuTriangle.AddLine(buttonCenter, topPoint, buttonCenter - triangleSideLength, topPoint - 5);
            }

            gr.FillPath(_defaultBrush, menuTriangle);
            menuTriangle.Dispose();
        }

        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            if (!IsOverToolbar(e.Location))
            {
                return base.ProcessMouseUp(e);
            }

            // Grabbing the dragger comes first and works with any mouse state check below skipped;
            // it closes any open menu.
            if (e.Button == MouseButtons.Left && _draggerCoordinates.Contains(e.Location))
            {
                CloseMenu();
                _isDraggerCatched = true;
                _draggerCatchedCoordinates = new Point(e.Location.X - _draggerCoordinates.Left, e.Location.Y - _draggerCoordinates.Top);
                return true;
            }

            if (!Visible || e.Button != MouseButtons.Left || IsNonActiveAction())
            {
                return base.ProcessMouseDown(e);
            }

            // A hovered menu item wins over buttons: its value goes to the open menu's CallBack,
            // then the menu closes.
            if (_currentMenu != null && _activeMenuItem != null)
            {
                _currentMenu.CallBack(_activeMenuItem.ItemValue);
                CloseMenu();
                return true;
            }

            if (_hoverButton == null)
            {
                return base.ProcessMouseDown(e);
            }

            // A drop-down button toggles its menu; any other button closes the menu and runs its
            // action. Returning true consumes the click.
            var menuButton = _hoverButton as DrawingToolbarMenuButton;
            if (menuButton != null)
            {
                CloseMenu(_hoverButton);
            }
            else
            {
                CloseMenu();
                _hoverButton.ProcessAction();
            }

            return true;
        }

        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            // Cleared before anything else so a release anywhere ends a drag.
            _isDraggerCatched = false;

            if (!IsOverToolbar(e.Location))
            {
                return base.ProcessMouseUp(e);
            }

            // Consumes a left release over a hovered button while a drawing is selected; otherwise
            // the base decides.
            return Visible && e.Button == MouseButtons.Left && _hoverButton != null && !IsNonActiveAction() || base.ProcessMouseUp(e);
        }

        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (_isDraggerCatched)
            {
                MoveDrawer(e.Location);
                return true;
            }

            // Hover state is recomputed on each move from the last layout's rectangles; the next
            // Draw uses it for highlighting.
            _hoverButton = GetButton(e.Location);
            _activeMenuItem = GetMenuButton(e.Location);
            _currentTooltip = _hoverButton?.ToolTip;

            if (_hoverButton != null || _activeMenuItem != null || _currentTooltip != null)
            {
                IsCanHaveToolTip = true;
            }
            else
            {
                IsCanHaveToolTip = false;
            }

            return base.ProcessMouseMove(e);
        }

        private void MoveDrawer(Point p)
        {
            // Keeps the grab offset, then clamps. Left and top snap to the area's edge; past right
            // or bottom, the toolbar's far edge is placed on the area's edge.
            var x = p.X - _draggerCatchedCoordinates.X;
            var y = p.Y - _draggerCatchedCoordinates.Y;

            if (x < _drawingRectangle.Left)
            {
                x = _drawingRectangle.Left;
            }
            else if (x > _drawingRectangle.Right)
            {
                x = _drawingRectangle.Right - _drawingToolbarCoordinates.Width;
            }

            if (y < _drawingRectangle.Top)
            {
                y = _drawingRectangle.Top;
            }
            else if (y > _drawingRectangle.Bottom)
            {
                y = _drawingRectangle.Bottom - _drawingToolbarCoordinates.Height;
            }

            // Only the stored position changes; the toolbar moves on the next Draw.
            _currentMenuButtonX = x;
            _currentMenuButtonY = y;
        }

        public override void ThemeChanged()
        {
            var theme = ThemeManager.Instance.ActiveTheme;
            var color = theme.Colors;
            _drawerIconToolbar = theme.GetBitmap("b_toolbar.dragger_vertical.png", false);
            _menuTriangle = theme.GetBitmap("h_chart.new_toolbar.menu_triangle.png", false);

            _activeHoverBrush = BrushCache.GetBrush(color.DrawingToolBar_ActiveHoverButtonBackgroundColor);
            _activeDefaultBrush = BrushCache.GetBrush(color.DrawingToolBar_ActiveDefaultButtonBackgroundColor);
            _hoverBrush = BrushCache.GetBrush(color.DrawingToolBar_HoverButtonBackgroundColor);
            _defaultBrush = BrushCache.GetBrush(color.DrawingToolBar_DefaultButtonBackgroundColor);

            // Buttons refresh their own images before the base handles the theme.
            foreach (var drawingToolbarButton in _buttons)
            {
                drawingToolbarButton.ThemeChanged();
            }

            base.ThemeChanged();
        }

        public override void Localize()
        {
            foreach (var drawingToolbarButton in _buttons)
            {
                drawingToolbarButton.Localize();
            }
            base.Localize();
        }

        internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
        {
            if (!string.IsNullOrEmpty(_currentTooltip))
            {
                // A non-empty hovered-button tooltip replaces the base tooltip.
                return new ChartTooltip(_currentTooltip, TooltipTypes.TooltipAlignment.Right, new Rectangle());
            }

            return base.GetTooltip(e);
        }

        internal override Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            // Shows SizeAll while dragging or over the dragger. The IsOverToolbar check keeps a
            // hidden toolbar's stale dragger rectangle from counting.
            if (_isDraggerCatched || (IsOverToolbar(e.Location) && _draggerCoordinates.Contains(e.Location)))
            {
                return Cursors.SizeAll;
            }

            if (_activeMenuItem != null || _hoverButton != null)
            {
                return Cursors.Default;
            }

            return base.GetCursor(e);
        }


        public override void callBack(ArrayList v)
        {
            // Restores a saved position; an absent or null value keeps the current one, and -1
            // means default placement.
            PropertyItem p = PropertyItem.Find(v, "DrawingToolBar.XCoord");
            if (p?.Value != null)
            {
                _currentMenuButtonX = (int)p.Value;
            }

            p = PropertyItem.Find(v, "DrawingToolBar.YCoord");
            if (p?.Value != null)
            {
                _currentMenuButtonY = (int)p.Value;
            }
        }

        public override ArrayList Properties
        {
            get
            {
                var properties = base.Properties;
                // Saved as hidden properties so callBack can restore the position.
                properties.Add(new PropertyItem("DrawingToolBar.XCoord", _currentMenuButtonX, 0, "property.hidden"));
                properties.Add(new PropertyItem("DrawingToolBar.YCoord", _currentMenuButtonY, 0, "property.hidden"));
                return properties;
            }
        }

        /// <summary>
        /// The registration order is the toolbar's left-to-right button order.
        /// </summary>
        protected virtual void RegisterButtons()
        {
            AddButton<DrawingToolbarDeleteButton>();
            AddButton<DrawingToolbarFreeHandButton>();
            AddButton<DrawingToolbarCrosshairButton>();
            AddButton<DrawingToolbarChangeLineTypeButton>();
            AddButton<DrawingToolbarChangeColorButton>();
            AddButton<DrawingToolbarChangeLineWidthButton>();
            AddButton<DrawingToolbarLineEndTypeButton>();
            AddButton<DrawingToolbarFillButton>();
            AddButton<DrawingToolbarFibonacciButton>();
            AddButton<DrawingToolbarChartStudiesButton>();
            AddButton<DrawingShowProfitLossButton>();
            AddButton<DrawingToolbarTradeButton>();
            AddButton<DrawingToolbarPropertiesButton>();
        }

        /// <summary>
        /// With no argument, closes any menu. With a button, clicking the button whose menu is
        /// already open closes it; otherwise that button's menu opens, or none if it has no menu.
        /// </summary>
        private void CloseMenu(DrawingToolbarButton activeButton = null)
        {
            if (activeButton == null)
            {
                _currentMenu = null;
                return;
            }

            var withoutActiveButton = _currentMenu == activeButton;
            _currentMenu = withoutActiveButton ? null : activeButton as DrawingToolbarMenuButton;
        }

        protected void AddButton<T>() where T : DrawingToolbarButton, new()
        {
            // Each button is bound to this toolbar, themed and localised before it is listed, so
            // it can draw on the first layout.
            var button = new T();
            button.Initialize(this);
            button.ThemeChanged();
            button.Localize();
            _buttons.Add(button);
        }

        private void UpdateSelectedTool(List<ChartDrawing> toolViews)
        {
            if (toolViews == null)
            {
                return;
            }

            // Exactly one selected drawing is taken; none or several clear the selection, and a
            // null list keeps the previous one.
            _window = toolViews.Count == 1 ? toolViews[0] : null;
        }

        protected virtual void UpdateTools()
        {
            UpdateSelectedTool(_chart?.SelectedDrawingTools);
        }

        private DrawingToolbarButton GetButton(Point location)
        {
            try
            {
                // When no rectangle contains the point, FirstOrDefault yields a default pair whose
                // Value is null. With overlapping rectangles, the first match wins.
                var buttonWithCoords = _availableButtons.FirstOrDefault(bc => bc.Key.Contains(location));
                return buttonWithCoords.Value;
            }
            catch
            {
                return null;
            }
        }

        private DrawingToolbarMenuItem GetMenuButton(Point location)
        {
            try
            {
                var buttonWithCoords = _availableMenuItems.FirstOrDefault(bc => bc.Key.Contains(location));
                return buttonWithCoords.Value;
            }
            catch
            {
                return null;
            }
        }

        public bool IsOverToolbar(Point p)
        {
            // Both the button row and any open menu count; an inactive toolbar never captures the
            // pointer.
            return IsActive && (_drawingToolbarCoordinates.Contains(p.X, p.Y) || _currentMenuCoordinates.Contains(p.X, p.Y));
        }

        public bool IsInteracting(Point p)
        {
            return _isDraggerCatched || IsOverToolbar(p);
        }

        public Point GetMenuScreenPosition(Size popupSize)
        {
            var defaultLocation = PointToScreen(_drawingToolbarCoordinates.Location);
            // Places a popup above the toolbar with a 5-pixel gap, or below it if that would go
            // above screen y 0. A toolbar at y 400 and a 120-high popup give y 275.
            var popupTop = defaultLocation.Y - popupSize.Height - 5;
            if (popupTop < 0)
            {
                popupTop = defaultLocation.Y + _drawingToolbarCoordinates.Height + 5;
            }

            return new Point(defaultLocation.X, popupTop);
        }

        private Point GetDrawingToolbarPosition(Size toolbarSize)
        {
            var drawingArea = _drawingRectangle;
            // The first placement puts the toolbar at the bottom of the area.
            if (_currentMenuButtonY == -1)
            {
                _currentMenuButtonY = drawingArea.Bottom - toolbarSize.Height;
            }

            var currentMenuCoordY = _currentMenuButtonY;
            // The clamp applies only to the returned value, so a position kept from a taller chart
            // comes back if the area grows again.
            if (_currentMenuButtonY > drawingArea.Bottom - toolbarSize.Height)
            {
                currentMenuCoordY = drawingArea.Bottom - toolbarSize.Height;
            }

            if (_currentMenuButtonX < 0)
            {
                // The default x is half the spare width: an area 740 wide and a toolbar 200 wide
                // give 270.
                _currentMenuButtonX = (drawingArea.Width - toolbarSize.Width) / 2;
            }

            var currentMenuCoordX = _currentMenuButtonX;
            if (_currentMenuButtonX > drawingArea.Right - toolbarSize.Width)
            {
                currentMenuCoordX = drawingArea.Right - toolbarSize.Width;
            }

            return new Point(currentMenuCoordX, currentMenuCoordY);
        }

        protected virtual LayoutInfo GetPriceScaleLayoutInfo(Graphics gr)
        {
            return _chart.GetAdvancedChartPriceScaleLayoutInfo(gr);
        }

        protected virtual bool IsNonActiveAction()
        {
            return _window == null;
        }

        protected virtual Point PointToScreen(Point p)
        {
            return _chart.PointToScreen(p);
        }

        protected virtual int GetXScaleHeight(ChartWindowManager windowsContainer)
        {
            // The bottom limit is the top of the time-scale region, or the full layout height when
            // there is no time scale.
            var windowContainer = windowsContainer.windows.OfType<TimeScaleDrawer>().FirstOrDefault();
            if (windowContainer == null)
            {
                return windowsContainer.LayoutRect.Height;
            }

            return windowContainer.ScaleRegion.Top;
        }
    }
}
