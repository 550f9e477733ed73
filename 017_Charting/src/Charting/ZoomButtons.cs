/*
 * Draws a small set of chart zoom buttons inside the selected chart window, tracks which one the
 * mouse is over, and turns clicks and wheel turns into chart actions through a
 * ChartActionProcessor. Draw lays out two stacked 24-pixel slots with a zoom-out slot to their
 * left. The hit rectangles it stores are what the mouse handlers and the tooltip later test, so
 * Draw must have run before any hit can be found. Button images are static and shared by every
 * instance: LoadImages fills them at type initialisation and again on theme callbacks, while
 * ThemeChanged picks the arrow or no-arrow zoom-in pair.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AppCore;
using com.TalnoNor.Trading.util;
using DrawingEnums;
using Localization;

namespace Charting
{
	public partial class ZoomButtons : ChartElement
	{
		#region Properties

		/// <summary>
		/// Reserves 20 pixels for each of the ScaleResetButton and ZoomInButton flags that is set,
		/// so the width is 40 with the constructor's flags; the other flags add nothing.
		/// </summary>
		public int ButtonsWidth
		{
			get
			{
				int w = 0;

				if ((_flags & DragDirection.ScaleResetButton) != 0)
					w += 20;

				if ((_flags & DragDirection.ZoomInButton) != 0)
					w += 20;

				return w;
			}
		}

		/// <summary>
		/// 是否显示 zoomIn 按钮的右箭头.
		/// </summary>
		public bool ArrowsEnabled
		{
			get { return _showZoomInArrow; }

			// The stored flag is read by ThemeChanged and by bottom-slot drawing to pick the arrow
			// pair; the setter itself switches the current pair to the no-arrow images.
			set
			{
				// bug: 10011254, 当切换是否显示箭头时, 需要同步切换各种图片.
				_showZoomInArrow = value;
				this._zoomInDefaultBitmap = _noArrowZoomInDefaultBitmap;
				this._zoomInHoverBitmap = _noArrowZoomInHoverBitmap;
			}
		}
		#endregion

		#region Constructor

		public ZoomButtons(ChartActionProcessor chartActionProcessor)
		{
			// All four buttons start enabled, and _showZoomInArrow must be set before ThemeChanged
			// runs so that the initial zoom-in pair is the arrow one.
			_flags = DragDirection.ZoomInButton | DragDirection.ZoomOutButton | DragDirection.ScaleResetButton | DragDirection.CustomZoomButton;
			_showZoomInArrow = true;

			_actionProcessor = chartActionProcessor;
			ThemeChanged();
		}
		#endregion

		#region Methods

		/// <summary>
		/// 处理zoomIn 按钮的绘制
		/// </summary>
		void _DrawZoomInAction(Graphics gr, ActionState zoomInState, bool isUpper, bool withArrow)
		{
			// The upper slot always uses the no-arrow images, while the bottom slot switches to
			// the arrow pair only when ArrowsEnabled and otherwise keeps whatever pair is current.
			if (isUpper)
			{
				_zoomInDefaultBitmap = _noArrowZoomInDefaultBitmap;
				_zoomInHoverBitmap = _noArrowZoomInHoverBitmap;
			}
			else if (ArrowsEnabled)
			{
				_zoomInDefaultBitmap = _copyZoomInDefaultBitmap;
				_zoomInHoverBitmap = _copyZoomInHoverBitmap;
			}

			#region zoomIn Action
			if ((_flags & DragDirection.ZoomInButton) != 0)
			{
				// Records which slot zoom-in occupies; _HandleMouseTargetButton compares this
				// rectangle with the two slot rectangles to choose its hit rules.
				_rectangleZoomIn = isUpper ? _rectangleActionUpr : _rectangleActionBtm;
				Image image = _zoomInDefaultBitmap;
				if (!zoomInState.Enabled)
				{
					image = _zoomInDisableBitmap;
				}
				else
				{
					// In the upper slot only hovering zoom-in itself shows the hover image; in the
					// bottom slot hovering custom zoom counts too, and setting
					// _showAdvancedZoomInHover keeps the upper slot hit-testable.
					if (isUpper)
					{
						if (_mouseOver == DragDirection.ZoomInButton)
						{
							_showAdvancedZoomInHover = true;
							image = _zoomInHoverBitmap;
						}
					}
					else if (_mouseOver == DragDirection.ZoomInButton || _mouseOver == DragDirection.CustomZoomButton)
					{
						_showAdvancedZoomInHover = true;
						image = _zoomInHoverBitmap;
					}
				}

				gr.DrawImage(image, _rectangleZoomIn);
			}
			#endregion
		}

		void _DrawZoomRectAction(Graphics gr, ChartWindow2 window, ActionState scalingByRectState, bool isUpper)
		{
			if ((_flags & DragDirection.CustomZoomButton) != 0)
			{
				// The custom zoom rectangle is kept in _rectangleScaleReset, which the hit test
				// and tooltip use for CustomZoomButton.
				_rectangleScaleReset = isUpper ? _rectangleActionUpr : _rectangleActionBtm;
				Image image = _zoomByRectDefaultBitmap;
				// Enabled state follows window.CanZoomIn rather than the action state; an active
				// rect zoom shows the click images and also keeps the hover flag set.
				if (!window.CanZoomIn)
				{
					image = _zoomByRectDisabledBitmap;
				}
				else
				{
					if (scalingByRectState.Actived)
					{
						if (_mouseOver == DragDirection.CustomZoomButton)
							image = _zoomByRectClickHoverBitmap;
						else
							image = _zoomByRectClickBitmap;

						_showAdvancedZoomInHover = true;
					}
					else
					{
						if (_mouseOver == DragDirection.CustomZoomButton)
						{
							image = _zoomByRectHoverBitmap;
							_showAdvancedZoomInHover = true;
						}
					}
				}

				gr.DrawImage(image, _rectangleScaleReset);
			}
		}

		/// <summary>
		/// Wraps the button in a ChartFlatButton action and asks the processor for that action's
		/// current state.
		/// </summary>
		ActionState getAdvancedChartActionState(DragDirection button)
		{
			return _actionProcessor.GetAdvancedChartActionState(MenuItemFactory.CreateAction(MenuItemKind.ChartFlatButton, button, true));
		}
		#region AdvancedDrawing

		public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
		{
			if (!Visible)
				return;

			// The passed window is replaced by the container's selected window, so the layout
			// always follows the selected one.
			window = windowsContainer.SelectedWindow;

			base.Draw(gr, window, windowsContainer, advParams);

			// Falls back to 2 when the height is not positive; for Height 101 the border is
			// (101-1-48)/2-1 = 25, so x becomes Right minus 50.
			int border = 2;
			if (window.Height > 0)
				border = (window.Height - 1 - 48) / 2 - 1;

			// zoomIn 按钮的 x 坐标
			int x = _buttonsRect.Right;
			x -= 24 + border + 1;

			// zoomInBtm 和 zoomOutBtm 都是相同的竖直坐标
			_rectangleActionBtm = new Rectangle(x, _buttonsRect.Y + 1 + 24, 24, 24);

			// The upper slot sits at the top of _buttonsRect and the bottom slot 25 pixels lower,
			// leaving a one-pixel row at Y+24 between them.
			_rectangleActionUpr = new Rectangle(x, _buttonsRect.Y, 24, 24);

			// 重置标识为 false
			if (_mouseOver != DragDirection.ZoomInButton && _mouseOver != DragDirection.CustomZoomButton)
			{
				_showAdvancedZoomInHover = false;
			}

			ActionState zoomRectByState = getAdvancedChartActionState(DragDirection.CustomZoomButton);
			// TempData is read as a bool, and null counts as false.
			bool zoomByRectLine = zoomRectByState.TempData != null && (bool)zoomRectByState.TempData;

			ActionState zoomInActionState = getAdvancedChartActionState(DragDirection.ZoomInButton);

			#region zoomIn and window.CanZoomIn bitmap draw

			// While rect zoom is active or flagged, custom zoom takes the bottom slot and zoom-in
			// appears above it only on hover when CanZoomIn; otherwise the two swap places.
			if (zoomRectByState.Actived || zoomByRectLine)
			{
				_DrawZoomRectAction(gr, window, zoomRectByState, false);

				if (_mouseOver == DragDirection.ZoomInButton || _mouseOver == DragDirection.CustomZoomButton)
				{
					if (window.CanZoomIn)
					{
						_DrawZoomInAction(gr, zoomInActionState, true, false);
					}
				}
			}
			else
			{
				_DrawZoomInAction(gr, zoomInActionState, false, true);

				if (_mouseOver == DragDirection.ZoomInButton || _mouseOver == DragDirection.CustomZoomButton)
				{
					if (window.CanZoomIn)
					{
						_DrawZoomRectAction(gr, window, zoomRectByState, true);
					}
				}
			}
			#endregion

			#region zoomOut and reset
			if ((_flags & DragDirection.ScaleResetButton) != 0)
			{
				// The zoom-out slot is 25 pixels left of the pair, 24 by 24, on the bottom slot's
				// row.
				x -= 25;
				_rectangleScaleOut.X = x;
				_rectangleScaleOut.Y = _buttonsRect.Y + 1 + 24;
				_rectangleScaleOut.Width = 24;
				_rectangleScaleOut.Height = 24;

				Image img = _zoomOutDefaultBitmap;
				// Same request as getAdvancedChartActionState(DragDirection.ScaleResetButton).
				ActionState zoomOut = _actionProcessor.GetAdvancedChartActionState(MenuItemFactory.CreateAction(MenuItemKind.ChartFlatButton, DragDirection.ScaleResetButton, true));
				if (!zoomOut.Enabled)
				{
					img = _zoomOutDisabledBitmap;
				}
				else
				{
					if (_mouseOver == DragDirection.ScaleResetButton)
					{
						img = _zoomOutHoverBitmap;
					}
				}

				gr.DrawImage(img, _rectangleScaleOut);
			}
			#endregion
		}
		public override void ThemeChanged()
		{
			base.ThemeChanged();

			// Reassigning from the static images picks up any that LoadImages has reloaded since
			// the last call.
			if (_showZoomInArrow)
			{
				_zoomInDefaultBitmap = _copyZoomInDefaultBitmap;
				_zoomInHoverBitmap = _copyZoomInHoverBitmap;
			}
			else
			{
				_zoomInDefaultBitmap = _noArrowZoomInDefaultBitmap;
				_zoomInHoverBitmap = _noArrowZoomInHoverBitmap;
			}
		}
		#endregion

		#region AdvancedDrawingBitmapInit

		/// <summary>
		/// static construtor
		/// </summary>
		static ZoomButtons()
		{
			// Runs once for the type; the callback reloads the shared bitmaps on a theme switch
			// for all instances at once.
			LoadImages();

			// 界面样式切换时的回调操作.
			ThemeProvider.ThemeManager().AddCallback(()=> { LoadImages(); }, true);
		}

		/// <summary>
		/// 按钮各种状态的图片设置
		/// </summary>
		public static void LoadImages()
		{
			_zoomInDisableBitmap = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_in_disable_noarrow.png", false);

			_copyZoomInDefaultBitmap = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_in_default.png", false);
			_copyZoomInHoverBitmap	 = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_in_hover.png", false);

			_noArrowZoomInDefaultBitmap = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_in_default_noarrow.png", false);
			_noArrowZoomInHoverBitmap	= ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_in_hover_noarrow.png", false);

			_zoomOutDefaultBitmap  = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_out_default.png", false);
			_zoomOutHoverBitmap	   = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_out_hover.png", false);
			_zoomOutDisabledBitmap = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_out_disable.png", false);

			_zoomByRectDefaultBitmap = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_CustomZoom_default.png", false);
			_zoomByRectHoverBitmap	 = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_CustomZoom_hover.png", false);
			_zoomByRectDisabledBitmap = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_CustomZoom_disabled.png", false);

			_zoomByRectClickBitmap = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_CustomZoom_click.png", false);
			_zoomByRectClickHoverBitmap = ThemeProvider.ThemeManager().AssetsManager.GetBitmap(@"h_chart.advanced_chart.16x16_icon_CustomZoom_click_hover.png", false);

			// Caches the chart background brush along with the images.
			_noDataBgBrush = ThemeProvider.ThemeManager().AssetsManager.Chart_BackgroundColorBrush;
		}
		#endregion

		#region AdvancedDrawingMouseHandle

		/// <summary>
		/// 返回移动到的目标控件上, 并进行checkIn 测试.
		/// </summary>
		DragDirection _HandleMouseTargetButton(Point pt)
		{
			// Treats the one-pixel row above the bottom slot as part of the bottom button, so
			// moving up to the upper slot never passes through None; for a bottom slot at top+25,
			// this row is top+24.
			var line = new Rectangle(_rectangleActionBtm.X, _rectangleActionBtm.Y - 1, _rectangleActionBtm.Width, 1);
			// Zoom-in is tested before zoom-out and custom zoom, and the upper slot counts only
			// while the hover flag is set, that is, while it is being drawn.
			if ((_rectangleZoomIn == _rectangleActionBtm && (_rectangleZoomIn.Contains(pt) || line.Contains(pt))) ||
					(_rectangleZoomIn == _rectangleActionUpr && _showAdvancedZoomInHover && _rectangleZoomIn.Contains(pt)))
			{
				return DragDirection.ZoomInButton;
			}

			if (_rectangleScaleOut.Contains(pt))
			{
				return DragDirection.ScaleResetButton;
			}

			if ((_rectangleScaleReset == _rectangleActionBtm && (_rectangleScaleReset.Contains(pt) || line.Contains(pt))) ||
					(_rectangleScaleReset == _rectangleActionUpr && _showAdvancedZoomInHover && _rectangleScaleReset.Contains(pt)))
			{
				return DragDirection.CustomZoomButton;
			}

			return DragDirection.None;
		}

		/// <summary>
		/// 鼠标进入了目标按钮控件, 处理相应的按钮事件.
		/// </summary>
		public override bool ProcessMouseDown(ChartMouseEventArgs e)
		{
			// Only the left button acts; clicks that miss every button return false so other
			// elements can handle them.
			if (e.Button != MouseButtons.Left)
				return false;

			DragDirection button = _HandleMouseTargetButton(e.Location);
			if (button == DragDirection.None)
				return false;

			// 点击对应的按钮, 调用 ProcessAdvancedChartAction.
			return _actionProcessor.ProcessAdvancedChartAction(MenuItemFactory.CreateAction(MenuItemKind.ChartFlatButton, button, true), false);
		}

		/// <summary>
		/// 鼠标在控件上移动, 显示不同的按钮, 并重绘.
		/// </summary>
		public override bool ProcessMouseMove(ChartMouseEventArgs e)
		{
			DragDirection button = _HandleMouseTargetButton(e.Location);
			// A repaint is requested only when the hovered button changes.
			if (button != _mouseOver)
			{
				_mouseOver = button;
				e.IsRepaintRequired = true;
			}

			// Claims the move while over a button and otherwise defers to the base element.
			return _mouseOver != DragDirection.None || base.ProcessMouseMove(e);
		}
		#endregion

		/// <summary>
		/// 鼠标滚动事件的处理.
		/// </summary>
		public override bool ProcessMouseWheel(MouseEventArgs e)
		{
			// Leaves the wheel to others in Scroll mode without Shift alone, or in Zoom mode with
			// Shift alone; zooming therefore happens in Zoom mode without Shift, or in Scroll mode
			// with Shift.
			if ((Utils.ActionsOnMouseWheel == WheelScrollMode.Scroll && Control.ModifierKeys != Keys.Shift) ||
			    (Utils.ActionsOnMouseWheel == WheelScrollMode.Zoom && Control.ModifierKeys == Keys.Shift))
				return false;

			// Any positive delta zooms in; zero and negative deltas zoom out.
			if (e.Delta > 0)
				this._actionProcessor.ProcessAdvancedChartAction(MenuItemFactory.CreateAction(MenuItemKind.ChartFlatButton, DragDirection.ZoomInButton, true), false);
			else
				this._actionProcessor.ProcessAdvancedChartAction(MenuItemFactory.CreateAction(MenuItemKind.ChartFlatButton, DragDirection.ScaleResetButton, true), false);

			// Reports the wheel as handled whatever the processor returned.
			return true;
		}

		/// <summary>
		/// Processes the mouse leave.
		/// </summary>
		public override void ProcessMouseLeave(EventArgs e)
		{
			base.ProcessMouseLeave(e);
			// With _mouseOver cleared, the next Draw resets the hover flag, which hides the upper
			// slot from hit tests.
			_mouseOver = DragDirection.None;
		}

		public override void Dispose()
		{
			// Drops the processor reference before base disposal.
			_actionProcessor = null;

			base.Dispose();
		}
		/// <summary>
		/// 鼠标悬浮框要显示的内容.
		/// </summary>
		internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
		{
			// Returns no tooltip while hidden or while no button is hovered.
			if (!Visible || _mouseOver == DragDirection.None)
				return null;

			ActionState advancedChartActionState = _actionProcessor.GetAdvancedChartActionState(MenuItemFactory.CreateAction(MenuItemKind.ChartFlatButton, _mouseOver, true));
			if (advancedChartActionState != null && advancedChartActionState.TooltipTranslationId != null)
			{
				Rectangle obj = Rectangle.Empty;
				// Maps the hovered button to its stored rectangle so the tooltip anchors there;
				// any other value keeps Rectangle.Empty.
				switch (_mouseOver)
				{
					case DragDirection.ZoomInButton:
						obj = _rectangleZoomIn;
						break;
					case DragDirection.ScaleResetButton:
						obj = _rectangleScaleOut;
						break;
					case DragDirection.CustomZoomButton:
						obj = _rectangleScaleReset;
						break;
				}

				return new TooltipInfo(Localizer.Get(advancedChartActionState.TooltipTranslationId), TooltipIcon.Chart, obj);
			}

			return null;
		}
		#endregion
	}
}
