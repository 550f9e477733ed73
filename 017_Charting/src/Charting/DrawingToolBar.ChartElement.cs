/*
 * Draws a floating toolbar over the chart for the single selected drawing tool and handles mouse
 * input on it. Each Draw call first refreshes the selection, then lays out a drag grip and the
 * visible buttons inside the plot area. It also rebuilds the rectangle maps that the mouse
 * handlers use for hit tests, so hover and clicks always follow the last painted frame. Mouse move
 * records the hovered button or menu item, mouse down acts on that state, and dragging the grip
 * changes dragX and dragY, which are saved as hidden properties.
 */
#region
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using static com.TalnoNor.Trading.util.Utils;
#endregion

namespace Charting
{
    public partial class DrawingToolBar : ChartElement
    {
		public DrawingToolBar(AdvancedChart2 chart)
		{
			// The maps and the button list must exist before RegisterButtons runs, because each
			// registration adds to buttons.
			buttonRects = new Dictionary<Rectangle, ToolBarButton>();
			menuItemRects = new Dictionary<Rectangle, ToolMenuItem>();
			hiddenToolTypes = new List<DataCacheToolToolType>();
			// -1 means no position has been set yet. GetToolbarLocation replaces it with a default
			// on the first draw.
			dragX = -1;
			dragY = -1;
			draggerRect = Rectangle.Empty;
			menuRect = Rectangle.Empty;
			toolbarRect = Rectangle.Empty;
			layoutArea = Rectangle.Empty;
			this.chart = chart;
			buttons = new List<ToolBarButton>();
			RegisterButtons();
		}

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            // The selection is refreshed first so the IsActive check in DrawToolbar sees the
            // current tool.
            UpdateTools();
            DrawToolbar(gr, windowsContainer);
            base.Draw(gr, window, windowsContainer, advParams);
        }

        protected void DrawToolbar(Graphics gr, WindowsContainer windowsContainer)
        {
            // menuRect is cleared on every frame and set again only by DrawMenu, so a closed menu
            // stops catching the mouse.
            menuRect = Rectangle.Empty;
            var xscaleHeight = GetXScaleHeight(windowsContainer);
            var priceScaleLayoutInfo = GetPriceScaleLayoutInfo(gr);
            // The area starts at X = epp and is epo + epp narrower than the container. It runs
            // from the container top down to the time-axis top.
            layoutArea = new Rectangle(priceScaleLayoutInfo.epp, windowsContainer.fvs.Y,
                                windowsContainer.fvs.Width - priceScaleLayoutInfo.epo - priceScaleLayoutInfo.epp, xscaleHeight);
            // The hit maps are rebuilt on each draw so no rectangle from an earlier frame stays
            // clickable.
            buttonRects.Clear();
			menuItemRects.Clear();
			// While inactive, the menu is closed and no bar is drawn. IsOverToolbar also checks
			// IsActive, so the old rectangles ignore the mouse.
			if (!IsActive)
			{
				ToggleMenu(null);
				return;
			}

            var list = buttons.Where(button => button.IsVisible).ToList();
            // Each button needs 31 px (30 px plus a 1 px gap), plus the grip width from the
            // previous draw, which is zero the first time. For example, 4 buttons and a 10 px grip
            // give 134 px.
            var num = 31 * list.Count + draggerRect.Width;
            var size = new Size(num, 30);
            var point = GetToolbarLocation(size);
            // The returned X is where the first button starts, and each DrawButton call returns
            // the start of the next one.
            var b = DrawDragger(gr, point);
            foreach (var button in list)
            {
                b = DrawButton(button, gr, new Point(b, point.Y));
            }

            toolbarRect = new Rectangle(point, size);
        }

        private int DrawDragger(Graphics gr, Point location)
        {
            // Records the grip rectangle for drag hit tests and returns the X just after the image
            // plus a 1 px gap.
            draggerRect = new Rectangle(location.X, location.Y, draggerImage.Width, draggerImage.Height);
            gr.FillRectangle(defaultBrush, draggerRect);
            gr.DrawImageUnscaled(draggerImage, location.X, location.Y);
            return location.X + draggerImage.Width + 1;
        }

        private int DrawButton(ToolBarButton btn, Graphics gr, Point location)
        {
            var flag = hoveredButton == btn;
            var rectangle = new Rectangle(location.X, location.Y, 30, 30);
            var state = false;
            if (btn is ToggleableButton toggleable)
            {
                state = toggleable.State;
            }

            // The toggle state and the hover state together choose one of four background brushes.
            SolidBrush brush;
            if (state)
            {
                brush = flag ? activeHoverBrush : activeDefaultBrush;
            } else
            {
                brush = flag ? hoverBrush : defaultBrush;
            }

            gr.FillRectangle(brush, rectangle);
            var image = state ? btn.CheckedImage : btn.DefaultImage;
            if (image != null)
            {
                gr.DrawImage(image, rectangle);
            }

            // A coloured button shows its colour as a 3 px strip along its bottom edge.
            if (btn is ColoredButton colored)
            {
                using (var brush2 = new SolidBrush(colored.Color))
                {
                    gr.FillRectangle(brush2, new Rectangle(location.X, location.Y + 30 - 3, 30, 3));
                }
            }

            if (btn is MenuButton)
            {
                gr.DrawImageUnscaled(menuTriangleImage, location.X + 30 - menuTriangleImage.Height, location.Y + 30 - menuTriangleImage.Width);
            }

			if (btn == openMenuButton)
			{
				DrawMenu(openMenuButton, gr, rectangle);
			}

			// The maps are keyed by rectangle, so a rectangle equal to an earlier one replaces its
			// entry.
			buttonRects[rectangle] = btn;
            return location.X + 30 + 1;
        }

		private void DrawMenu(MenuButton menuButton, Graphics gr, Rectangle buttonCoords)
		{
			if (menuButton == null)
			{
				return;
			}

			var list = menuButton.GetItems().ToList();
			int num;
			int num2;
			// Square menus use 30 by 30 items. Other menus use items 60 wide and 20 tall.
			if (menuButton is SquareMenuButton)
			{
				num = num2 = 30;
			} else
			{
				num = 20;
				num2 = 60;
			}

			// The menu goes above the button with an 8 px gap. If its top would fall above Y = 0,
			// it goes below the button instead and the items are reversed, so their order seen
			// from the button is the same. For example, 5 items of 20 px take 105 px, and a button
			// at Y 80 gives 80 - 105 - 8 = -33, so the menu starts at 80 + 31 + 8 = 119.
			var num3 = list.Count * (num + 1);
			var num4 = buttonCoords.Y - num3 - 8;
			var flag = false;
			if (num4 < 0)
			{
				num4 = buttonCoords.Y + 30 + 1 + 8;
				list.Reverse();
				flag = true;
			}

			// The arrow sits on the button centre at X + 15. It points up from the menu top when
			// the menu is below, and otherwise sits in the gap just above the button.
			DrawMenuArrow(gr, buttonCoords.X + 15, flag ? num4 : buttonCoords.Y - 5, flag);
			// Wide items are centred over the 30 px button, so 60 px items start 15 px to its
			// left.
			var x = buttonCoords.X - (num2 - 30) / 2;
			var num5 = num4;
			foreach (var item in list)
			{
				// The hovered item is matched by the button's Compare on item values, not by
				// reference.
				var flag2 = menuButton.Compare(item.gvh, hoveredMenuItem?.gvh) == 0;
				var text = "h_chart.new_toolbar." + item.gvg + ".png";
				var rectangle = new Rectangle(x, num5, num2, num);
				gr.FillRectangle(flag2 ? hoverBrush : defaultBrush, rectangle);
				gr.DrawImage(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap(text, false),
							 rectangle);
				num5 += num + 1;
				menuItemRects[rectangle] = item;
			}

			// Stored so that IsOverToolbar also covers the open menu.
			menuRect = new Rectangle(x, num4, num2, num3);
		}

		private void DrawMenuArrow(Graphics gr, int buttonCenter, int topPoint, bool isUp)
		{
			// The triangle is 4 px either side of the centre and 5 px tall.
			var num = 4;
			using (var path = new GraphicsPath())
			{
			if (isUp)
			{
				path.AddLine(buttonCenter - num, topPoint, buttonCenter + num, topPoint);
				path.AddLine(buttonCenter + num, topPoint, buttonCenter, topPoint - 5);
				path.AddLine(buttonCenter, topPoint - 5, buttonCenter - num, topPoint);
			} else
			{
				path.AddLine(buttonCenter - num, topPoint - 5, buttonCenter + num, topPoint - 5);
				path.AddLine(buttonCenter + num, topPoint - 5, buttonCenter, topPoint);
				path.AddLine(buttonCenter, topPoint, buttonCenter - num, topPoint - 5);
			}

			gr.FillPath(defaultBrush, path);
			}
		}

		public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
			if (!IsOverToolbar(e.Location))
			{
				return base.ProcessMouseUp(e);
			}

			// The grip is tested first. A left press on it closes any menu and starts a drag, and
			// the stored pointer offset keeps the bar from jumping under the pointer.
			if (e.Button == MouseButtons.Left && draggerRect.Contains(e.Location))
			{
				ToggleMenu();
				isDragging = true;
				dragOffset = new Point(e.Location.X - draggerRect.Left, e.Location.Y - draggerRect.Top);
				return true;
			}

			if (!Visible || e.Button != MouseButtons.Left || IsNonActiveAction())
			{
				return base.ProcessMouseDown(e);
			}

			// A menu click uses the hover state from the last mouse move: it passes the item value
			// to the open button, then closes the menu.
			if ((openMenuButton != null) && (hoveredMenuItem != null))
			{
				openMenuButton.CallBack(hoveredMenuItem.gvh);
				ToggleMenu();
				return true;
			}

			if (hoveredButton == null)
			{
				return base.ProcessMouseDown(e);
			}

			// A menu button toggles its menu. Any other button closes an open menu and then runs
			// its action.
			if (hoveredButton is MenuButton)
			{
				ToggleMenu(hoveredButton);
			} else
			{
				ToggleMenu();
				hoveredButton.ProcessAction();
			}

			return true;
        }

        public override bool ProcessMouseUp(ChartMouseEventArgs e)
        {
            // The drag ends on any button release, even one outside the bar.
            isDragging = false;
            if (!IsOverToolbar(e.Location))
            {
                return base.ProcessMouseUp(e);
            }

            // A left release over a button is consumed so the chart underneath does not handle it.
            return (Visible && e.Button == MouseButtons.Left && hoveredButton != null && !IsNonActiveAction()) || base.ProcessMouseUp(e);
        }

        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            // While dragging, moves go only to the bar and the hover state is left as it was.
            if (isDragging)
            {
                MoveToolbar(e.Location);
                return true;
            }

			hoveredButton = GetButtonAt(e.Location);
			hoveredMenuItem = GetMenuItemAt(e.Location);
			tooltip = hoveredButton?.ToolTip;
			if ((hoveredButton != null) || (hoveredMenuItem != null) || (tooltip != null))
			{
				hasHover = true;
			} else
			{
				hasHover = false;
			}

			return base.ProcessMouseMove(e);
        }

        private void MoveToolbar(Point p)
        {
			// The new position is the pointer minus the drag offset, checked against the edges of
			// layoutArea. It is only stored here, and the next draw places the bar through
			// GetToolbarLocation.
			var num = p.X - dragOffset.X;
			var num2 = p.Y - dragOffset.Y;
			if (num < layoutArea.Left)
			{
				num = layoutArea.Left;
			} else
			{
				if (num > layoutArea.Right)
				{
					num = layoutArea.Right - toolbarRect.Width;
				}
			}

			if (num2 < layoutArea.Top)
			{
				num2 = layoutArea.Top;
			} else
			{
				if (num2 > layoutArea.Bottom)
				{
					num2 = layoutArea.Bottom - toolbarRect.Height;
				}
			}

			dragX = num;
            dragY = num2;
        }

        public override void ThemeChanged()
        {
            draggerImage = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("b_toolbar.dragger_vertical.png", false);
            menuTriangleImage = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.new_toolbar.menu_triangle.png", false);
            // The old brushes are disposed before new ones are made, because each theme change
            // creates four.
            activeHoverBrush?.Dispose();
            activeDefaultBrush?.Dispose();
            hoverBrush?.Dispose();
            defaultBrush?.Dispose();
            activeHoverBrush = new SolidBrush(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.DrawingToolBar_ActiveHoverButtonBackgroundColor);
            activeDefaultBrush = new SolidBrush(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.DrawingToolBar_ActiveDefaultButtonBackgroundColor);
            hoverBrush = new SolidBrush(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.DrawingToolBar_HoverButtonBackgroundColor);
            defaultBrush = new SolidBrush(AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.DrawingToolBar_DefaultButtonBackgroundColor);
            foreach (var button in buttons)
            {
                button.ThemeChanged();
            }

			base.ThemeChanged();
        }

        public override void Localize()
        {
            foreach (var button in buttons)
            {
                button.Localize();
            }

            base.Localize();
        }

        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
        {
			if (!string.IsNullOrEmpty(tooltip))
			{
				// The tooltip text is shown as an HTML description with no anchor rectangle.
				return new TooltipInfo(tooltip, DrawingEnums.TooltipIcon.HtmlDescription, default(Rectangle));
			}

			return base.GetTooltip(e);
        }

        internal override Cursor GetCursor(ChartMouseEventArgs e)
        {
			// The move cursor shows over the grip and for the whole drag, even after the pointer
			// leaves the bar.
			if (isDragging || (IsOverToolbar(e.Location) && draggerRect.Contains(e.Location)))
			{
				return Cursors.SizeAll;
			}

			if ((hoveredMenuItem != null) || (hoveredButton != null))
			{
				return Cursors.Default;
			}

			return base.GetCursor(e);
        }

        public override void callBack(ArrayList v)
        {
            // A missing or null value keeps the current coordinate. A stored value of any type
            // other than int throws on the cast.
            var dynProperty = DynProperty.FindProperty(v, "DrawingToolBar.XCoord");
            if (dynProperty?.Value != null)
			{
				dragX = (int) dynProperty.Value;
			}

			dynProperty = DynProperty.FindProperty(v, "DrawingToolBar.YCoord");
            if (dynProperty?.Value != null)
			{
				dragY = (int) dynProperty.Value;
			}
        }

        public override ArrayList Properties
        {
			get
			{
                var arrayList = base.Properties;
				// Both coordinates go out as hidden properties so callBack can restore the bar's
				// position later.
				arrayList.Add(new DynProperty("DrawingToolBar.XCoord", dragX, 0, "property.hidden"));
                arrayList.Add(new DynProperty("DrawingToolBar.YCoord", dragY, 0, "property.hidden"));
                return arrayList;
			}
        }

        /// <summary>
        /// The order of registration is the drawing order from left to right.
        /// </summary>
        protected virtual void RegisterButtons()
        {
            RegisterButton<LineToolButton>();
            RegisterButton<SquareMenuButton>();
            RegisterButton<ImageButton>();
            RegisterButton<ListButton>();
			RegisterButton<ColorButtonBase>();
            RegisterButton<ii>();
            RegisterButton<ig>();
            RegisterButton<ih>();
            RegisterButton<io>();
            RegisterButton<im>();
            RegisterButton<ir>();
            RegisterButton<ip>();
            RegisterButton<ActionButton>();
        }

        /// <summary>
        /// The bar is active only when there is one selected tool view, its fmc is set, and its ahh
        /// is not in hiddenToolTypes.
        /// </summary>
        protected virtual bool IsActive => activeToolView?.fmc != null && !hiddenToolTypes.Contains(activeToolView.fmc.ahh);

		private void ToggleMenu(ToolBarButton activeButton = null)
		{
			// Null closes the menu, and pressing the open button again also closes it. A button
			// that is not a MenuButton becomes null, so the menu closes in that case too.
			if (activeButton == null)
			{
				openMenuButton = null;
				return;
			}

			var flag = openMenuButton == activeButton;
			openMenuButton = flag ? null : activeButton as MenuButton;
		}

		protected void RegisterButton<T>() where T : ToolBarButton, new()
        {
            // Each button is bound to this bar and given the theme and localization before it is
            // added to the list.
            var item = new T();
            item.Initialize(this);
            item.ThemeChanged();
            item.Localize();
            buttons.Add(item);
        }

        private void SetToolViews(List<FormatHelper> toolViews)
        {
            // Null keeps the current view. Only a list of exactly one item sets it, and any other
            // count clears it.
            if (toolViews == null)
            {
                return;
            }

            activeToolView = toolViews.Count == 1 ? toolViews[0] : null;
        }

        protected virtual void UpdateTools()
        {
            SetToolViews(chart?.DrawingToolsDetached);
        }

        private ToolBarButton GetButtonAt(Point location)
        {
            try
            {
				// With no match, FirstOrDefault returns a default pair whose Value is null.
				var kvp = buttonRects.FirstOrDefault(bc => bc.Key.Contains(location));
				return kvp.Value;
			} catch
			{
				return null;
			}
		}

		private ToolMenuItem GetMenuItemAt(Point location)
		{
			try
			{
				var kvp = menuItemRects.FirstOrDefault(bc => bc.Key.Contains(location));
				return kvp.Value;
			} catch
			{
				return null;
			}
		}

		public bool IsOverToolbar(Point p)
		{
			return IsActive && (toolbarRect.Contains(p.X, p.Y) || menuRect.Contains(p.X, p.Y));
        }

        public bool IsInteractive(Point p)
        {
            // During a drag every point counts as interactive, so the drag keeps receiving mouse
            // input outside the bar.
            if (!isDragging)
            {
                return IsOverToolbar(p);
            }

            return true;
        }

        public Point GetMenuPosition(Size popupSize)
        {
			// Places a popup of the given size 5 px above the bar in screen coordinates, or 5 px
			// below the bar when the top would be negative.
			var point = PointToScreen(toolbarRect.Location);
			var num = (point.Y - popupSize.Height) - 5;
			if (num < 0)
			{
				num = point.Y + toolbarRect.Height + 5;
			}

			return new Point(point.X, num);
        }

        private Point GetToolbarLocation(Size toolbarSize)
        {
            var rectangle = layoutArea;
            // On the first draw the bar goes to the bottom of layoutArea and is centred across its
            // width. For example, a width of 800 and a 134 px bar give dragX = 333.
            if (dragY == -1)
            {
                dragY = rectangle.Bottom - toolbarSize.Height;
            }

			// The clamping works on local copies, so the stored dragX and dragY keep the saved
			// position if the area grows again.
			var num = dragY;
			if (dragY > rectangle.Bottom - toolbarSize.Height)
			{
				num = rectangle.Bottom - toolbarSize.Height;
			}

			if (dragX < 0)
			{
				dragX = (rectangle.Width - toolbarSize.Width) / 2;
			}

			var num2 = dragX;
			if (dragX > rectangle.Right - toolbarSize.Width)
			{
				num2 = rectangle.Right - toolbarSize.Width;
			}

			return new Point(num2, num);
        }

        protected virtual PriceScaleLayoutInfo GetPriceScaleLayoutInfo(Graphics gr)
        {
            return chart.GetAdvancedChartPriceScaleLayoutInfo(gr);
        }

        protected virtual bool IsNonActiveAction()
        {
            return activeToolView == null;
        }

        protected virtual Point PointToScreen(Point p)
        {
            return chart.PointToScreen(p);
        }

        protected virtual int GetXScaleHeight(WindowsContainer windowsContainer)
        {
			// The lower limit is the Top of doy on the first TimeScaleRenderer, or the full
			// container height when there is none.
			var timeScale = windowsContainer.fvt.OfType<TimeScaleRenderer>().FirstOrDefault();
			if (timeScale == null)
			{
				return windowsContainer.fvs.Height;
			}

			return timeScale.doy.Top;
		}
    }
}
