/*
 * Draws a small group of chart zoom buttons in a strip along the chart's right side and turns
 * clicks and wheel moves into zoom actions. The group holds a zoom-in button, a custom zoom button
 * that can swap slots with it, and a zoom-out button. Draw lays out the button rectangles on each
 * paint and asks the action processor for each button's state. GetLocation hit-tests against those
 * same rectangles, so mouse handling relies on Draw having run first. ProcessMouseMove records the
 * hovered button, which the next Draw and GetTooltip read. Bitmaps are static and shared, while
 * brushes and pens belong to each instance and are rebuilt in ThemeChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.util;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;
using ActionState = Charting.ChartActionState;

namespace Charting
{
	public class ZoomButtonsRenderer : ChartIndicatorBase
	{
		private IAdvancedChartActions _chartActionProcessor;
		/// <summary>
		/// The button under the pointer, or None. ProcessMouseMove sets it and ProcessMouseLeave
		/// clears it. It picks hover images, decides whether the second stacked button is shown,
		/// and selects the tooltip.
		/// </summary>
		private ChartDragDirection _mouseOnButton;
		private bool _centeredZoomEnabled;

		/// <summary>The area of the buttons (the strip right of the scroll bar), set by the chart's layout.</summary>
		private Rectangle _renderBounds;
		/// <summary>
		/// Returned by reference so the layout can assign the rectangle directly into
		/// _renderBounds. Draw measures every button position from its Right and Y.
		/// </summary>
		public ref Rectangle ButtonsRegion => ref _renderBounds;
		private Rectangle _plusButtonRect;
		private Rectangle _minusButtonRect;
		/// <summary>
		/// _plusButtonRect and _zoomButtonRect each hold whichever slot, upper or lower, their
		/// button was last drawn in. GetLocation compares them with the slot rectangles to tell
		/// which arrangement is on screen.
		/// </summary>
		private Rectangle _zoomButtonRect;
		private Rectangle _plusButtonUpperRect;
		private Rectangle _plusButtonLowerRect;
		/// <summary>
		/// True while the pointer is over the stacked pair. GetLocation accepts hits in the upper
		/// slot only while this is set, so the popped-up button reacts only while it is drawn.
		/// </summary>
		private bool _insideButtonRect;

		private Brush _buttonBackgroundColor;
		private Brush _buttonBackgroundHoverColor;
		private Pen _buttonBorderDefaultColorLine;
		private Pen _buttonBorderPressedColorLine;

		public int ButtonsWidth => CalculateWidth();

		public bool ShowArrows
		{
			get => _centeredZoomEnabled;
			set
			{
				_centeredZoomEnabled = value;
				_defaultZoomInImage = _zoomInDefaultBitmapNoArrow;
				_hoverZoomInImage = _zoomInHoverBitmapNoArrow;
			}
		}
		
		public ZoomButtonsRenderer(IAdvancedChartActions chartActionProcessor)
		{
			Buttons = ChartDragDirection.All;
			_centeredZoomEnabled = true;
			_chartActionProcessor = chartActionProcessor;

			ThemeChanged();
		}

		static ZoomButtonsRenderer()
		{
			LoadIcons();
			ThemeManager.Instance.AddBaseThemeHandler(LoadIcons, true);
		}

		/// <summary>
		/// Each of the Minus and Plus flags in Buttons adds 20 pixels, so both flags give 40, one
		/// gives 20 and neither gives 0. The Zoom flag adds nothing.
		/// </summary>
		private int CalculateWidth()
		{
			var width = 0;
			if ((Buttons & ChartDragDirection.Minus) != 0)
			{
				width += 20;
			}
			if ((Buttons & ChartDragDirection.Plus) != 0)
			{
				width += 20;
			}
			return width;
		}
		
		/// <summary>
		/// The upper slot uses the no-arrow images. The lower slot switches to the arrow images
		/// only when ShowArrows is true; otherwise the images chosen earlier stay, because they
		/// live in instance fields. A disabled state shows the disabled image and leaves
		/// _insideButtonRect unchanged.
		/// </summary>
		private void DrawPlusButton(Graphics gr, ActionState zoomInState, bool isUpper, bool withArrow)
		{
			if (isUpper)
			{
				_defaultZoomInImage = _zoomInDefaultBitmapNoArrow;
				_hoverZoomInImage = _zoomInHoverBitmapNoArrow;
			}
			else if (ShowArrows)
			{
				_defaultZoomInImage = _zoomInDefaultBitmap;
				_hoverZoomInImage = _zoomInHoverBitmap;
			}
			
			if ((Buttons & ChartDragDirection.Plus) != 0)
			{
				var isHover = _mouseOnButton == ChartDragDirection.Plus;

				_plusButtonRect = isUpper ? _plusButtonUpperRect : _plusButtonLowerRect;

				Image image = _defaultZoomInImage;
				if (zoomInState.IsEnabled)
				{
					image = isHover ? _hoverZoomInImage : _defaultZoomInImage;
					if (isUpper)
					{
						_insideButtonRect = isHover;
					}
					else
					{
						// In the lower slot, hovering the zoom button also counts as inside,
						// because that hover is what pops the zoom button up above.
						_insideButtonRect = isHover || _mouseOnButton == ChartDragDirection.Zoom;
					}
				}
				else
				{
					image = _zoomInDisabledBitmap;
				}

				Pen borderPen = null;
				if (isUpper)
				{
					borderPen = isHover ? _buttonBorderPressedColorLine : _buttonBorderDefaultColorLine;
				}

				var buttonBackground = isHover ? _buttonBackgroundHoverColor : _buttonBackgroundColor;

				if (buttonBackground != null)
				{
					gr.FillRectangle(buttonBackground, _plusButtonRect);
				}

				if (borderPen != null)
				{
					DrawingHelper.DrawRectangle(gr, borderPen, _plusButtonRect, 0, 0, 0, 0);
				}

				gr.DrawImageUnscaledAndClipped(image, _plusButtonRect);
			}
		}

		/// <summary>
		/// Images are chosen in priority order: disabled when the window cannot zoom in, then the
		/// checked images, then hover, then default. Only the upper slot gets a border.
		/// </summary>
		private void DrawZoomButton(Graphics gr, ChartWindow window,
			ActionState scalingByRectState, bool isUpper)
		{
			if ((Buttons & ChartDragDirection.Zoom) != 0)
			{
				var isHover = _mouseOnButton == ChartDragDirection.Zoom;

				_zoomButtonRect = isUpper ? _plusButtonUpperRect : _plusButtonLowerRect;

				Image customImage = _zoomButtonBitmap;

				Pen borderPen = null;
				if (isUpper)
				{
					borderPen = isHover ? _buttonBorderPressedColorLine : _buttonBorderDefaultColorLine;
				}

				var buttonBackground = isHover ? _buttonBackgroundHoverColor : _buttonBackgroundColor;

				if (!window.CanZoomIn)
				{
					customImage = _zoomButtonBitmapDisabled;
				}
				else if (scalingByRectState.IsChecked)
				{
					if (_mouseOnButton == ChartDragDirection.Zoom)
					{
						customImage = _zoomOutButtonBitmapHover;
					}
					else
					{
						customImage = _zoomOutButtonBitmap;
					}

					// While the zoom mode is checked, the pair counts as entered whether or not
					// the pointer is over it.
					_insideButtonRect = true;
				}
				else if (_mouseOnButton == ChartDragDirection.Zoom)
				{
					customImage = _zoomButtonBitmapHover;
					_insideButtonRect = true;
				}

				if (buttonBackground != null)
				{
					gr.FillRectangle(buttonBackground, _zoomButtonRect);
				}

				if (borderPen != null)
				{
					DrawingHelper.DrawRectangle(gr, borderPen, _zoomButtonRect, 0, 0, 0, 0);
				}

				gr.DrawImageUnscaledAndClipped(customImage, _zoomButtonRect);
			}
		}

		/// <summary>
		/// Wraps the given button in a zoom action and asks the processor for that action's state.
		/// Draw and GetTooltip build the same kind of query inline.
		/// </summary>
		private ActionState GetAdvActionState(ChartDragDirection button)
		{
			return _chartActionProcessor.GetAdvancedChartActionState(ContextMenuFactory.Create(MenuAction.Zoom, new ChartActionArgs(button), true));
		}


		public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			if (!Visible)
			{
				return;
			}

			// The window argument is replaced by the container's current window, so CanZoomIn and
			// the header height come from that window.
			window = windowsContainer.CurrentWindow;

			base.Draw(gr, window, windowsContainer, advParams);

			var offset = 2;

			if (window.ChartPanelHeaderHeight > 0)
			{
				// Integer division applies. A header of 60 gives (60-1-48)/2-1 = 11/2-1 = 4. A
				// header of 49 gives 0/2-1 = -1, which shifts the buttons one pixel right. With no
				// header, offset stays 2.
				offset = ((window.ChartPanelHeaderHeight - 1 - 48) / 2) - 1;
			}

			var startX = _renderBounds.Right;
			// With offset 2, startX is Right-27. Both slots are 24x24 at that X. The lower slot
			// starts 25 pixels below the top, leaving a one-pixel row between the slots.
			startX -= 24 + offset + 1;

			_plusButtonLowerRect = new Rectangle(startX, _renderBounds.Y + 1 + 24, 24, 24);
			_plusButtonUpperRect = new Rectangle(startX, _renderBounds.Y, 24, 24);

			// Resets the inside flag unless the pointer is on plus or zoom. The draw helpers below
			// may set it again.
			if (_mouseOnButton != ChartDragDirection.Plus && _mouseOnButton != ChartDragDirection.Zoom)
			{
				_insideButtonRect = false;
			}

			var state = GetAdvActionState(ChartDragDirection.Zoom);
			var allowZoomToData = state.AllowZoomToData ?? false;
			var zoomInState = GetAdvActionState(ChartDragDirection.Plus);
				
			// When the zoom mode is neither checked nor allowed to zoom to data, the plus button
			// takes the lower slot. The zoom button then appears above it only while one of the
			// two is hovered and the window can zoom in. Otherwise the two buttons swap roles.
			if (!state.IsChecked && !allowZoomToData)
			{
				DrawPlusButton(gr, zoomInState, false, true);
					
				if (_mouseOnButton == ChartDragDirection.Plus || _mouseOnButton == ChartDragDirection.Zoom)
				{
					if (window.CanZoomIn)
					{
						DrawZoomButton(gr, window, state, true);
					}
				}
			}
			else
			{
				DrawZoomButton(gr, window, state, false);

				if (_mouseOnButton == ChartDragDirection.Plus || _mouseOnButton == ChartDragDirection.Zoom)
				{
					if (window.CanZoomIn)
					{
						DrawPlusButton(gr, zoomInState, true, false);
					}
				}
			}
				
			if ((Buttons & ChartDragDirection.Minus) != 0)
			{
				var isHover = _mouseOnButton == ChartDragDirection.Minus;

				// The minus button sits 25 pixels left of the plus column, in the lower row. For
				// example, with startX at Right-27 it starts at Right-52.
				startX -= 25;
				_minusButtonRect.X = startX;
				_minusButtonRect.Y = _renderBounds.Y + 1 + 24;
				_minusButtonRect.Width = 24;
				_minusButtonRect.Height = 24;

				Image image = _zoomOutDefaultBitmap;
				// Enablement comes from the processor for each paint. Hover changes the image only
				// when the button is enabled.
				var wndZoomOutState = _chartActionProcessor.GetAdvancedChartActionState(ContextMenuFactory.Create(MenuAction.Zoom, new ChartActionArgs(ChartDragDirection.Minus), true));
				if (!wndZoomOutState.IsEnabled)
				{
					image = _zoomOutDisabledBitmap;
				}
				else if (isHover)
				{
					image = _zoomOutHoverBitmap;
				}

				var buttonBackground = isHover ? _buttonBackgroundHoverColor : _buttonBackgroundColor;

				if (buttonBackground != null)
				{
					gr.FillRectangle(buttonBackground, _minusButtonRect);
				}

				gr.DrawImageUnscaledAndClipped(image, _minusButtonRect);
			}
		}
		private static Bitmap _zoomInDefaultBitmapNoArrow;
		private static Bitmap _zoomInHoverBitmapNoArrow;
		private Bitmap _defaultZoomInImage;
		private Bitmap _hoverZoomInImage;
		private static Bitmap _zoomInDisabledBitmap;
		private static Bitmap _zoomInDefaultBitmap;
		private static Bitmap _zoomInHoverBitmap;
		private static Bitmap _zoomOutDefaultBitmap;
		private static Bitmap _zoomOutHoverBitmap;
		private static Bitmap _zoomOutDisabledBitmap;
		
		private static Bitmap _zoomButtonBitmap;
		private static Bitmap _zoomButtonBitmapHover;
		private static Bitmap _zoomButtonBitmapDisabled;
		private static Bitmap _zoomOutButtonBitmap;
		private static Bitmap _zoomOutButtonBitmapHover;

		/// <summary>
		/// Rebuilds the brushes and pens from the active theme's colours. It also resets the
		/// zoom-in images from _centeredZoomEnabled. The constructor calls this after setting that
		/// flag to true, so a new renderer starts with the arrow images.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();

			var colors = ThemeManager.Instance.ActiveTheme.Colors;
			_buttonBackgroundColor = ChartStyles.ThemeColorConverter.ToBrush(colors.Chart_ZoomRenderer_BackgroundDefaultColor);
			_buttonBackgroundHoverColor = ChartStyles.ThemeColorConverter.ToBrush(colors.Chart_ZoomRenderer_BackgroundHoverColor);
			_buttonBorderDefaultColorLine = ChartStyles.ThemeColorConverter.ToPen(colors.Chart_ZoomRenderer_BorderDefaultColor);
			_buttonBorderPressedColorLine = ChartStyles.ThemeColorConverter.ToPen(colors.Chart_ZoomRenderer_BorderDefaultColor);
			
			if (_centeredZoomEnabled)
			{
				_defaultZoomInImage = _zoomInDefaultBitmap;
				_hoverZoomInImage = _zoomInHoverBitmap;
			}
			else
			{
				_defaultZoomInImage = _zoomInDefaultBitmapNoArrow;
				_hoverZoomInImage = _zoomInHoverBitmapNoArrow;
			}
		}
		
		/// <summary>
		/// Static, so every renderer shares one set of bitmaps. It runs from the static constructor
		/// and is also registered as a base theme handler, so the bitmaps follow the active theme.
		/// </summary>
		public static void LoadIcons()
		{
			var theme = ThemeManager.Instance.ActiveTheme;
			_zoomInDisabledBitmap = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_in_disable_noarrow.png", false);
			_zoomInDefaultBitmap = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_in_default.png", false);
			_zoomInHoverBitmap = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_in_hover.png", false);
			_zoomInDefaultBitmapNoArrow = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_in_default_noarrow.png", false);
			_zoomInHoverBitmapNoArrow = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_in_hover_noarrow.png", false);
			
			_zoomOutDefaultBitmap = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_out_default.png", false);
			_zoomOutHoverBitmap = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_out_hover.png", false);
			_zoomOutDisabledBitmap = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_zoom_out_disable.png", false);
			
			_zoomButtonBitmap = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_CustomZoom_default.png", false);
			_zoomButtonBitmapHover = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_CustomZoom_hover.png", false);
			_zoomButtonBitmapDisabled = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_CustomZoom_disabled.png", false);
			_zoomOutButtonBitmap = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_CustomZoom_click.png", false);
			_zoomOutButtonBitmapHover = theme.GetBitmap(@"h_chart.advanced_chart.16x16_icon_CustomZoom_click_hover.png", false);
		}
		
		private ChartDragDirection GetLocation(Point pt)
		{
			// This one-pixel row is the gap just above the lower slot. Counting it as part of the
			// lower button means moving from the lower button to the upper one never passes
			// through None, which would collapse the pair before the pointer arrives.
			var boundsLowerRect = new Rectangle(_plusButtonLowerRect.X, _plusButtonLowerRect.Y - 1, _plusButtonLowerRect.Width, 1);
			if (_plusButtonRect == _plusButtonLowerRect				// Check that plus button is in the lower position
				&& (_plusButtonRect.Contains(pt)	// Check mouse on button inner rect
					|| boundsLowerRect.Contains(pt))	// Check mouse on top border
				|| (_plusButtonRect == _plusButtonUpperRect		// Check that plus button is in the upper position
					&& _insideButtonRect
					&& _plusButtonRect.Contains(pt)))	// Check mouse only on button inner rect
			{
				return ChartDragDirection.Plus;
			}
			// Plus is tested first, then minus, then zoom, so the first match wins.
			if (_minusButtonRect.Contains(pt))
			{
				return ChartDragDirection.Minus;
			}
			if (_zoomButtonRect == _plusButtonLowerRect
				&& (_zoomButtonRect.Contains(pt)
					|| boundsLowerRect.Contains(pt))
				|| (_zoomButtonRect == _plusButtonUpperRect
					&& _insideButtonRect
					&& _zoomButtonRect.Contains(pt)))
			{
				return ChartDragDirection.Zoom;
			}
			
			return ChartDragDirection.None;
		}
		
		/// <summary>
		/// Only left clicks count. The hit button and the click point go into the action arguments,
		/// and the processor's result tells the caller whether the click was handled.
		/// </summary>
		public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return false;
			}

			var loc = GetLocation(e.Location);

			if (loc == ChartDragDirection.None)
			{
				return false;
			}

			return _chartActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.Zoom, new ChartActionArgs(loc, e.Location), true), false);
		}
		
		public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
		{
			var loc = GetLocation(e.Location);

			if (loc != _mouseOnButton)
			{
				_mouseOnButton = loc;
				// Hover state changes the drawing, so a redraw is requested on every change of the
				// hovered button.
				e.NeedRedraw = true;
			}

			// Returning true while any button is hovered consumes the move. Otherwise the base
			// class handles it.
			if (_mouseOnButton != ChartDragDirection.None)
			{
				return true;
			}

			return base.ProcessMouseMove(e);
		}
		
		public override bool ProcessMouseWheel(MouseEventArgs e)
		{
			// In WithShift mode the wheel zooms only when Shift is the sole modifier held; Shift
			// combined with Ctrl does not count. In WithoutShift mode the wheel is ignored when
			// Shift alone is held.
			if (Utils.chartMouseWheelAction == ChartStyles.WheelZoomMode.WithShift && Control.ModifierKeys != Keys.Shift
				|| Utils.chartMouseWheelAction == ChartStyles.WheelZoomMode.WithoutShift && Control.ModifierKeys == Keys.Shift)
				return false;
			
			// Any positive delta, even one smaller than a notch, zooms in. A zero or negative
			// delta zooms out.
			if (e.Delta > 0)
			{
				_chartActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.Zoom, new ChartActionArgs(ChartDragDirection.Plus, e.Location), true), false);
			}
			else
			{
				_chartActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.Zoom, new ChartActionArgs(ChartDragDirection.Minus, e.Location), true), false);
			}
			
			// Returns true once a zoom action is sent, whatever the processor reports.
			return true;
		}

		public override void ProcessMouseLeave(EventArgs e)
		{
			base.ProcessMouseLeave(e);
			// With the hover cleared, the next Draw collapses the stacked pair and GetTooltip
			// returns null. No redraw is requested here.
			_mouseOnButton = ChartDragDirection.None;
		}

		public override void Dispose()
		{
			// Drops the processor reference before the base class disposes.
			_chartActionProcessor = null;
			base.Dispose();
		}

		internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
		{
			if (!Visible || _mouseOnButton == ChartDragDirection.None)
			{
				return null;
			}

			// The state is queried for the hovered button. Only a state that carries a ButtonKey
			// yields a tooltip, and its bounds are the rectangle that button was last drawn in.
			var state = _chartActionProcessor.GetAdvancedChartActionState(ContextMenuFactory.Create(MenuAction.Zoom, new ChartActionArgs(_mouseOnButton, e.Location), true));

			if (state != null && state.ButtonKey != null)
			{
				var tooltipBounds = Rectangle.Empty;
				switch (_mouseOnButton)
				{
					case ChartDragDirection.Plus:
						tooltipBounds = _plusButtonRect;
						break;
					case ChartDragDirection.Minus:
						tooltipBounds = _minusButtonRect;
						break;
					case ChartDragDirection.Zoom:
						tooltipBounds = _zoomButtonRect;
						break;
				}
				
				return new ChartTooltip(Localization2.Translate(state.ButtonKey), TooltipTypes.TooltipAlignment.LeftTopAlign, tooltipBounds);
			}
			return null;
		}

        #region Fields

        /// <summary>
        /// Flags that select which buttons are drawn, hit and counted in ButtonsWidth. The
        /// constructor sets All.
        /// </summary>
        public ChartDragDirection Buttons { get; set; }

        #endregion
    }
}
