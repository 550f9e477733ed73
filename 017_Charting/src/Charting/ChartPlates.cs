/*
 * Three chart layers built on ChartIndicatorBase. IndicatorLayer paints the drawings of script
 * indicators, pass by pass. PlateToolbar lays out a row of overlay, indicator and VWAP plates,
 * hides the ones that do not fit behind a "more" button, and turns clicks, hovers and menu picks
 * on those plates into chart actions. ZoomSelectionTool tracks a left-button drag rectangle and
 * hands it to the chart for zooming. Inside PlateToolbar, Draw runs LayoutPlates, which sets each
 * plate's CanDraw and Bounds; the mouse, tooltip and menu handlers then hit-test against that
 * layout. A press records a button rectangle, and the matching release acts only inside that same
 * rectangle.
 */
using ChartStyles;
using TooltipTypes;
using AppHost;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Runtime.Script.Charts;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;
using BasePlate = global::Charting.PlateBase;
namespace Charting {


	//======================================================================================
	public partial class IndicatorLayer : ChartIndicatorBase {

		public IndicatorLayer(AdvancedChartControl chart) {
			// Dispose sets this back to null, and Draw returns at once while it is null.
			this.chart = chart;
		}

		/// <summary>
		/// Paints the script drawings (OnPaintChart) of the script indicators in the window: in the
		/// main window each in its own pass (DrawAbove in the pass above the bars, the others
		/// below), in other windows in the one pass. An indicator paints only when its time-frame
		/// filter matches the chart's current frame.
		/// </summary>
		public override void Draw(System.Drawing.Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
			if (window == null || chart == null)
				return;
			// The window's indicator container (its series group) holds the script indicators.
			var renderers = window.SeriesGroup.Indicators.OfType<IndicatorPlate>().ToList();
			if (renderers.Count == 0)
				return;

			// In the main window the pass comes from the DrawParams property RenderKey.DrawMode,
			// and BelowChart is used when the params or the key are missing. Every other window
			// has a single pass, marked AboveChart, and the per-indicator pass filter below does
			// not apply there.
			DrawMode ba = DrawMode.BelowChart;
			if (window.IsMainWindow) {
				var dp = advParams as DrawParams;
				ba = dp != null && dp.Properties.ContainsKey(RenderKey.DrawMode) ? dp.Properties[RenderKey.DrawMode] : DrawMode.BelowChart;
			} else {
				ba = DrawMode.AboveChart;
			}

			// The catch wraps the whole loop, so an exception from one indicator silently ends
			// this pass, and the indicators after it are not painted in it.
			try {
				// The last argument is true only for the main window's below-bars pass.
				var clipp = new PaintChartEventArgs(gr, window.ClientRectangle, ba == DrawMode.BelowChart && window.IsMainWindow);
				if (!Visible)
					return;

				foreach (var rk in renderers) {
					// With the two passes, this skips an indicator whose DrawAbove does not match
					// the pass. For DrawAbove=true and BelowChart it gives (true)&&(false)=false,
					// so the indicator is skipped. For DrawAbove=false and BelowChart it gives
					// (true)&&(true)=true, so the indicator paints.
					if (window.IsMainWindow && !((rk.DrawAbove || ba != DrawMode.AboveChart) && (!rk.DrawAbove || ba != DrawMode.BelowChart)))
						continue;
					var gg = rk.Indicator as Indicators.ScriptIndicator;
					// An indicator whose TimeFrameFilter is null never paints, the same as one
					// whose filter does not match the chart's CurrentTimeFrame.
					if (gg != null && gg.TimeFrameFilter != null && gg.TimeFrameFilter.Matches(chart.CurrentTimeFrame))
						gg.Paint(chart, clipp);
				}
			} catch { }
		}

		public override void Dispose() {
			chart = null;
		}

        #region Fields

        protected internal AdvancedChartControl chart;

        #endregion
    }

	//======================================================================================
	// Главный контейнер плашек индикаторов на графике
	public partial class PlateToolbar : ChartIndicatorBase {
		/// <summary>
		/// LayoutPlates reads Width to decide how many plates fit, and Y and Height to size every
		/// plate and place the more button.
		/// </summary>
		public System.Drawing.Rectangle Bounds { get => layoutBounds; set => layoutBounds = value; }

		public Point MouseLocation { get { return mouseLocation; } set { mouseLocation = value; } }

		internal DragState DragState { get => dragState; set => dragState = value; }

		/// <summary>
		/// When true, Draw returns before any layout or painting.
		/// </summary>
		public bool IsEmpty => indicatorPlates.Count == 0 && overlayPlates.Count == 0 && vwapPlate == null;

		/// <summary>
		/// Reflects the last LayoutPlates run. It decides whether the more button is drawn, clicked
		/// or hovered.
		/// </summary>
		private bool HasHiddenPlates {
			get {
				foreach (BasePlate p in allPlates) {
					if (!p.CanDraw)
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// A plate created here is not added to overlayPlates; it only joins the toolbar when the
		/// caller passes it back through SetOverlayPlates. The lookup compares each plate's Overlay
		/// with == (see OverlayPlateMatcher).
		/// </summary>
		public OverlayPlate GetOverlayPlate(InstrumentChartController overlay, bool createIfNotExist = true) {
			PlateToolbar.OverlayPlateMatcher c = new PlateToolbar.OverlayPlateMatcher();
			c.overlay = overlay;
			int i = overlayPlates.FindIndex(new Predicate<OverlayPlate>(c.MatchesOverlay));
			if (i == -1) {
				if (createIfNotExist)
					return new OverlayPlate(c.overlay);
				else
					return null;
			}
			return overlayPlates[i];
		}

		/// <summary>
		/// renderer must not be null, because its Indicator is read when no plate matches. A
		/// renderer without an Indicator yields null even when createIfNotExist is true. A new
		/// plate comes from renderer.PlateFactory and is not stored here.
		/// </summary>
		public global::IndicatorPlate GetIndicatorPlate(AdvancedChartBaseIndicatorRenderer renderer, bool createIfNotExist = true) {
			PlateToolbar.IndicatorPlateMatcher c = new PlateToolbar.IndicatorPlateMatcher();
			c.renderer = renderer;
			int i = indicatorPlates.FindIndex(new Predicate<global::IndicatorPlate>(c.MatchesRenderer));
			if (i == -1) {
				if (createIfNotExist && c.renderer.Indicator != null) {
					return c.renderer.PlateFactory();
				} else
					return null;
			}
			return indicatorPlates[i];
		}

		/// <summary>
		/// A hidden renderer always yields null. Otherwise the stored vwapPlate is returned without
		/// checking which renderer it was built for, and a new plate is made only when none is
		/// stored.
		/// </summary>
		public VwapPlate GetVwapPlate(VwapRenderer renderer) {
			if (renderer.Visible)
				return vwapPlate ?? new VwapPlate(renderer);
			else
				return null;
		}

		/// <summary>
		/// Disposes and drops every indicator and overlay plate. vwapPlate is kept, so after the
		/// rebuild allPlates holds at most the VWAP plate.
		/// </summary>
		public void ClearPlates() {
			foreach (global::IndicatorPlate ccj in indicatorPlates) {
				ccj.Dispose();
			}
			indicatorPlates.Clear();
			foreach (OverlayPlate ccj in overlayPlates) {
				ccj.Dispose();
			}
			overlayPlates.Clear();
			RebuildPlateList();
		}

		/// <summary>
		/// The list is kept by reference. Items the caller adds later reach allPlates only on the
		/// next rebuild, which runs in each of the three setters and in ClearPlates.
		/// </summary>
		public void SetIndicatorPlates(List<global::IndicatorPlate> plates) {
			indicatorPlates = plates;
			RebuildPlateList();
		}

		public void SetOverlayPlates(List<OverlayPlate> plates) {
			overlayPlates = plates;
			RebuildPlateList();
		}

		public void SetVwapPlate(VwapPlate plate) {
			vwapPlate = plate;
			RebuildPlateList();
		}

		/// <summary>
		/// The order (overlays, then indicators, then VWAP) is the left-to-right drawing order. It
		/// is also the hit-test order, and it makes the VWAP plate the first to be hidden when
		/// space runs out.
		/// </summary>
		private void RebuildPlateList() {
			allPlates.Clear();
			allPlates.AddRange(overlayPlates.ToArray());
			allPlates.AddRange(indicatorPlates.ToArray());
			if (vwapPlate != null) {
				allPlates.Add(vwapPlate);
			}
		}

		public void RefreshPlates() {
			allPlates.ForEach((p) => {
				p.ResetLayout();
			});
		}

		/// <summary>
		/// The 22x22 more button matches the 22 pixels LayoutPlates reserves for it and the
		/// 22-pixel drop offset in ShowMoreMenu.
		/// </summary>
		public PlateToolbar(AdvancedChartControl chart) {
			moreButtonBounds = new Rectangle(0, 0, 22, 22);
			// LayoutPlates indexes WindowManager.Windows with this value whenever it is below the
			// window count, so WindowIndex should be set to a real window before the first Draw.
			chartWindowIndex = -1;
			indicatorPlates = new List<global::IndicatorPlate>();
			overlayPlates = new List<OverlayPlate>();
			allPlates = new List<BasePlate>();
			activeHitArea = Rectangle.Empty;

			ownerChart = chart;
			// Loads the brushes and icons up front, so the more button can paint before any theme
			// change arrives.
			ThemeChanged();
		}

		static PlateToolbar() {
			// One menu is shared by every toolbar; ShowMoreMenu clears and refills it on each
			// opening.
			moreMenu = new ContextMenuStrip();
			moreMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
		}

		public override void Draw(System.Drawing.Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
			// advParams has to be a DrawParams for this cast.
			var cashItemSeries = ((DrawParams)advParams).SeriesRenderer.Series as ChartSeries2;
			if (cashItemSeries == null || IsEmpty)
				return;

			// The layout is redone on every paint, so CanDraw and Bounds follow changes in the
			// toolbar size and in plate widths.
			LayoutPlates();

			int lastIndex = GetLastVisibleIndex(window, cashItemSeries);

			// цикл по всем индикаторам
			for (int i = 0; i < allPlates.Count; i++) {
				// Overlay plates read the bar index from their own overlay series, all others from
				// the main series. An exception in one plate is swallowed, and the loop moves on
				// to the next plate.
				try {
					var series = ((allPlates[i] as OverlayPlate) != null) ? ((OverlayPlate)allPlates[i]).Overlay.Chart.CurrentSeries as ChartSeries2 : cashItemSeries;
					var lastIndex_ = lastIndex;
					lastIndex_ = GetLastVisibleIndex(window, series);
					allPlates[i].Draw(gr, window, series, lastIndex_, MouseLocation);
				} catch { }
			}
			// Clears any clip region left on gr by the plates before the more button is painted.
			gr.ResetClip();

			// отрисуем меню
			if (HasHiddenPlates) {
				DrawMoreButton(gr);
			}
		}

		private void DrawMoreButton(System.Drawing.Graphics gr) {
			var brush = isMoreHovered ? hoverBrush : backgroundBrush;
			gr.FillRectangle(brush, moreButtonBounds);
			if (isMoreHovered) {
				gr.DrawImageUnscaledAndClipped(moreHoverIcon, moreButtonBounds);
			} else {
				gr.DrawImageUnscaledAndClipped(moreIcon, moreButtonBounds);
			}
		}

		/// <summary>
		/// Returns -1 for a null series. With no recorded mouse position, or one at (0,0), it
		/// returns the series' last bar (CashItem.Count - 1). Otherwise it maps the mouse X to a
		/// time, the time to a bar, and looks that bar up with CompareMode.Exact.
		/// </summary>
		private int GetLastVisibleIndex(ChartWindow window, ChartSeries2 cashItemSeries) {
			if (cashItemSeries == null)
				return -1;
			Point mouse = Point.Empty;
			if (ownerChart.LastMouseArgs != null) {
				mouse = ownerChart.LastMouseArgs.Location;
			}
			if (mouse == Point.Empty) {
				return cashItemSeries.CashItem.Count - 1;
			}
			long pos = (long)window.Scale.PixelToTime(mouse.X);
			var i = window.Scale.TimeToBar(pos);
			return cashItemSeries.GetIndex((int)i, CompareMode.Exact);
		}

		/// <summary>
		/// First pass: a plate fits while startX + width + 22 &lt; layout width, and each fitted
		/// plate adds width + 2. Once one fails, it and every later plate are hidden, even smaller
		/// ones. Example with width 300 and plates 120, 120, 40: 142&lt;300 gives startX 122;
		/// 264&lt;300 gives 244; 306 is not below 300, so the third plate is hidden.
		/// </summary>
		private void LayoutPlates() {
			int startX = 0;
			var overMax = false;
			for (var i = 0; i < allPlates.Count; i++) {
				int plateWidth = allPlates[i].Width;
				if ((startX + plateWidth + 22) < layoutBounds.Width && !overMax) {
					startX += plateWidth + 2;
					allPlates[i].CanDraw = true;
				} else {
					overMax = true;
					allPlates[i].CanDraw = false;
				}
			}
			// Теперь будем расчитывать размещение плашек
			var actualVisualWindow = 0;
			// Second pass starts at the toolbar window's client-rectangle left edge, minus one
			// pixel when that edge is positive, or at 0 when the index is beyond the window count.
			actualVisualWindow = chartWindowIndex < ownerChart.WindowManager.Windows.Count ? ownerChart.WindowManager.Windows[chartWindowIndex].ClientRectangle.Left : 0;
			if (actualVisualWindow > 0)
				actualVisualWindow--;
			int leftMargin = actualVisualWindow;
			// Visible plates are placed width + 2 apart. The first hidden plate also gets Bounds,
			// then the loop stops after a 2-pixel gap, and later hidden plates keep their old
			// Bounds. Continuing the example with a left edge of 50: plates at 49, 171 and 293,
			// and the more button at 295.
			for (var i = 0; i < allPlates.Count; i++) {
				var plateWidth = allPlates[i].Width;
				allPlates[i].Bounds = new Rectangle(leftMargin, layoutBounds.Y, plateWidth, layoutBounds.Height);
				if (allPlates[i].CanDraw) {
					leftMargin += plateWidth + 2;
				} else {
					leftMargin += 2;
					break;
				}
			}
			moreButtonBounds.Location = new Point(leftMargin, layoutBounds.Y);
		}

		//---------------------------------------------------------------------------------------------------------------------------
		// Fires primiraly from Overlay, returns true if handled processing
		//---------------------------------------------------------------------------------------------------------------------------
		public override bool ProcessMouseDown(ChartHitMouseEventArgs e) {
			// Each press clears the drag state and the recorded button, so a release can only act
			// on a button hit by this press.
			if (!Visible || e.Button != System.Windows.Forms.MouseButtons.Left)
				return false;

			MouseLocation = e.Location;
			DragState = DragState.Nothing;
			activeHitArea = Rectangle.Empty;
			// Hit order is the more button, then for each visible plate in allPlates order its
			// close, visibility and edit buttons, then its body. The first match wins. A body
			// click flips Selected right on the press and records no button.
			if (Bounds.Contains(e.Location)) {
				if (HasHiddenPlates && moreButtonBounds.Contains(e.Location)) {
					ShowMoreMenu();
					return true;
				} else {
					for (int i = 0; i < allPlates.Count; i++) {
						if (allPlates[i].CanDraw) {
							if (allPlates[i].CloseButtonBounds.Contains(e.Location)) {
								activeHitArea = allPlates[i].CloseButtonBounds;
								return true;
							} else if (allPlates[i].VisibilityButtonBounds.Contains(e.Location)) {
								activeHitArea = allPlates[i].VisibilityButtonBounds;
								return true;
							} else if (allPlates[i].EditButtonBounds.Contains(e.Location)) {
								activeHitArea = allPlates[i].EditButtonBounds;
								return true;
							} else if (allPlates[i].Bounds.Contains(e.Location)) {
								allPlates[i].Selected = !allPlates[i].Selected;
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		private void ShowMoreMenu() {
			moreMenu.Items.Clear();
			FillMoreMenu();
			// Opens the menu just under the 22-pixel button, in ownerChart's coordinates.
			var p = new Point(moreButtonBounds.Location.X, moreButtonBounds.Location.Y + 22);
			moreMenu.Show(ownerChart, p);
		}

		//---------------------------------------------------------------------------------------------------------------------------
		// Fires primiraly from Overlay, returns true if handled processing
		//---------------------------------------------------------------------------------------------------------------------------
		public override bool ProcessMouseMove(ChartHitMouseEventArgs e) {
			if (!Visible)
				return false;
			var handled = false;

			// While the more button is hovered, the method returns here, so plate hover flags and
			// MouseLocation are left as they were.
			handled = isMoreHovered = HasHiddenPlates && moreButtonBounds.Contains(e.Location);
			if (isMoreHovered) {
				return true;
			}
			for (int i = 0; i < allPlates.Count; i++) {
				if (allPlates[i].CanDraw) {
					// Hover covers the whole plate, SelectionHover only its text area. NeedRedraw
					// is raised only when a flag actually changes, not on every move.
					var h = allPlates[i].Bounds.Contains(e.Location);
					var s = allPlates[i].TextBounds.Contains(e.Location);
					if (allPlates[i].Hover != h) {
						allPlates[i].Hover = h;
						e.NeedRedraw = true;
					}
					if (allPlates[i].SelectionHover != s) {
						allPlates[i].SelectionHover = s;
						e.NeedRedraw = true;
					}
				}
			}

			// During a plate drag, the move is reported as handled even if nothing else took it.
			if (DragState == DragState.PlateDraggyDropping) {
				handled = true;
			}

			MouseLocation = e.Location;

			// The base handler runs only when the toolbar did not handle the move.
			return handled || base.ProcessMouseMove(e);
		}

		//---------------------------------------------------------------------------------------------------------------------------
		// Fires primiraly from Overlay, returns true if handled processing
		//---------------------------------------------------------------------------------------------------------------------------
		public override bool ProcessMouseUp(ChartHitMouseEventArgs e) {
			// Rectangle.Empty contains no point. A release after a press that only toggled
			// selection, or that missed every button, therefore skips this block, as does any
			// release during a drag.
			if (DragState == DragState.Nothing && activeHitArea.Contains(e.Location)) {
				activeHitArea = Rectangle.Empty;

				// Uses the first plate whose Hover flag the last mouse move left set. It returns
				// true for that plate even if the release lies in none of its buttons.
				for (int i = 0; i < allPlates.Count; i++) {
					if (allPlates[i].Hover) {
						if (allPlates[i].CloseButtonBounds.Contains(e.Location)) {
							if (allPlates[i] is global::IndicatorPlate) {
								ownerChart.RemoveIndicator((allPlates[i] as global::IndicatorPlate).Renderer, true, true, false);
							} else if (allPlates[i] is OverlayPlate) {
								ownerChart.RemoveOverlay((allPlates[i] as OverlayPlate).Overlay);
							} else if (allPlates[i] is VwapPlate) {
								// VWAP actions carry no target object; the action type alone names
								// what to remove, show or edit.
								ownerChart.ActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.VwapRemove, null, true), false);
							}
						} else if (allPlates[i].VisibilityButtonBounds.Contains(e.Location)) {
							if (allPlates[i] is global::IndicatorPlate) {
								ownerChart.ActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.IndicatorVisibility, ((global::IndicatorPlate)allPlates[i]).Renderer, true), false);
							} else if (allPlates[i] is OverlayPlate) {
								ownerChart.ActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.OverlayVisibility, ((OverlayPlate)allPlates[i]).Overlay, true), false);
							} else if (allPlates[i] is VwapPlate) {
								ownerChart.ActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.VwapVisibility, null, true), false);
							}
						} else if (allPlates[i].EditButtonBounds.Contains(e.Location)) {
							if (allPlates[i] is global::IndicatorPlate) {
								ownerChart.ActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.IndicatorSettings, ((global::IndicatorPlate)allPlates[i]).Renderer, true), false);
							} else if (allPlates[i] is OverlayPlate) {
								ownerChart.ActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.OverlaySettings, ((OverlayPlate)allPlates[i]).Overlay, true), false);
							} else if (allPlates[i] is VwapPlate) {
								ownerChart.ActionProcessor.ProcessAdvancedChartAction(ContextMenuFactory.Create(MenuAction.VwapSettings, null, true), false);
							}
						}
						return true;
					}
				}
			}

			// Whatever happened, the drag state and the recorded button end here, and the release
			// is passed on to the base class unhandled.
			DragState = DragState.Nothing;
			activeHitArea = Rectangle.Empty;
			base.ProcessMouseUp(e);
			return false;
		}

		//---------------------------------------------------------------------------------------------------------------------------
		// Calls when monitor is entered, firstly send to condition rect contains mouse pointer
		//---------------------------------------------------------------------------------------------------------------------------
		public override void ProcessMouseEnter(EventArgs e) {
			base.ProcessMouseEnter(e);
		}

		//---------------------------------------------------------------------------------------------------------------------------
		// Calls when monitor is left
		//---------------------------------------------------------------------------------------------------------------------------
		public override void ProcessMouseLeave(EventArgs e) {
			base.ProcessMouseLeave(e);

			// Reset all hovers
			for (int i = 0; i < allPlates.Count; i++) {
				// Only Hover is cleared; SelectionHover flags keep their last value.
				allPlates[i].Hover = false;
			}
			MouseLocation = Point.Empty;
		}

		//---------------------------------------------------------------------------------------------------------------------------
		// Called when current theme was changed
		//---------------------------------------------------------------------------------------------------------------------------
		public override void ThemeChanged() {
			base.ThemeChanged();

			// Called from the constructor and on every theme change. Brushes come from BrushCache
			// by the theme's toolbar colors, and icons from the theme by resource name.
			backgroundBrush = ChartStyles.BrushCache.GetBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_Toolbar_BackgroundDefaultColor);
			hoverBrush = ChartStyles.BrushCache.GetBrush(ThemeManager.Instance.ActiveTheme.Colors.Button_Toolbar_BackgroundHoverColor);
			moreIcon = ThemeManager.Instance.ActiveTheme.GetBitmap("b_toolbar.toolStripMenuIcons.more_actions_regular.png", false);
			moreHoverIcon = ThemeManager.Instance.ActiveTheme.GetBitmap("b_toolbar.toolStripMenuIcons.more_actions_hover.png", false);
		}

		//---------------------------------------------------------------------------------------------------------------------------
		// Called when current language was changed
		//---------------------------------------------------------------------------------------------------------------------------
		public override void Localize() {
			base.Localize();
		}

		//---------------------------------------------------------------------------------------------------------------------------
		// Возвращает текущий курсор для монитора
		//---------------------------------------------------------------------------------------------------------------------------
		internal override Cursor GetCursor(ChartHitMouseEventArgs e) {
			if (!Visible)
				return null;
			// The hand cursor shows over any hovered plate, including its body, not only over its
			// buttons.
			for (int i = 0; i < allPlates.Count; i++) {
				if (allPlates[i].Hover) {
					return System.Windows.Forms.Cursors.Hand;
				}
			}
			return null;
		}

		//---------------------------------------------------------------------------------------------------------------------------
		// Возвращает подсказку для монитора
		//---------------------------------------------------------------------------------------------------------------------------
		internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e) {
			if (!Visible)
				return null;

			// Uses the first hovered plate and checks close, visibility, edit and text areas in
			// that order before falling back to the whole plate. Each tooltip is tied to the
			// rectangle that matched. The VWAP plate has its own visibility label, and only
			// indicator plates get the "Indicator: " prefix.
			for (int i = 0; i < allPlates.Count; i++) {
				if (allPlates[i].Hover) {
					if (allPlates[i].CloseButtonBounds.Contains(e.Location)) {
						return new ChartTooltip(Localization2.Translate("chart.menu.PlateIndicatorOverlay.Close") + " " + allPlates[i].getTextName(), TooltipTypes.TooltipAlignment.Default, allPlates[i].CloseButtonBounds);
					} else if (allPlates[i].VisibilityButtonBounds.Contains(e.Location)) {
						string label;
						if (allPlates[i] is VwapPlate) {
							label = Localization2.Translate("chart.menu.PlateIndicatorOverlay.ViewHide.VWAP+");
						} else {
							label = Localization2.Translate("chart.menu.PlateIndicatorOverlay.ViewHide");
						}
						return new ChartTooltip(label, TooltipTypes.TooltipAlignment.Default, allPlates[i].VisibilityButtonBounds);

					} else if (allPlates[i].EditButtonBounds.Contains(e.Location)) {
						return new ChartTooltip(Localization2.Translate("chart.menu.PlateIndicatorOverlay.Settings") + " " + allPlates[i].getTextName(), TooltipTypes.TooltipAlignment.Default, allPlates[i].EditButtonBounds);
					} else if (allPlates[i].TextBounds.Contains(e.Location)) {
						return new ChartTooltip(Localization2.Translate("chart.menu.PlateIndicatorOverlay.Selection"), TooltipTypes.TooltipAlignment.Default, allPlates[i].TextBounds);
					} else {
						return new ChartTooltip((((allPlates[i] as global::IndicatorPlate) != null) ? Localization2.Translate("chart.menu.PlateIndicator.Indicator") + ": " : "") + allPlates[i].getTextName(), TooltipTypes.TooltipAlignment.Default, allPlates[i].Bounds);
					}
				}
			}

			return null;
		}

		public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart) {
			if (!Visible)
				return base.GetContextMenu(e, chart);

			// Indicator plates get visibility (checked from Renderer.Visible), move to window,
			// remove, copy, a separator and settings. Overlay plates get visibility (checked from
			// Overlay.Chart.Visible), remove, a separator and settings. A hovered VWAP plate gets
			// a menu built from an empty list rather than the base menu.
			for (int i = 0; i < allPlates.Count; i++) {
				if (allPlates[i].Hover) {
					var list = new List<Menus.MenuItem>();
					if (allPlates[i] is global::IndicatorPlate) {
						list.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.IndicatorVisibility, ((global::IndicatorPlate)allPlates[i]).Renderer, true)) { IsChecked = ((global::IndicatorPlate)allPlates[i]).Renderer.Visible });
						list.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.IndicatorMoveToWindow, ((global::IndicatorPlate)allPlates[i]).Renderer, true)));
						list.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.IndicatorRemove, ((global::IndicatorPlate)allPlates[i]).Renderer, true)));
						list.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.IndicatorCopy, ((global::IndicatorPlate)allPlates[i]).Renderer, true)));
						list.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.Separator, null, true)));
						list.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.IndicatorSettings, ((global::IndicatorPlate)allPlates[i]).Renderer, true)));
					} else if (allPlates[i] is OverlayPlate) {
						list.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.OverlayVisibility, ((OverlayPlate)allPlates[i]).Overlay, true)) { IsChecked = ((OverlayPlate)allPlates[i]).Overlay.Chart.Visible });
						list.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.OverlayRemove, ((OverlayPlate)allPlates[i]).Overlay, true)));
						list.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.Separator, null, true)));
						list.Add(new Menus.MenuItem(ContextMenuFactory.Create(MenuAction.OverlaySettings, ((OverlayPlate)allPlates[i]).Overlay, true)));
					}

					ContextMenuStrip menu = new ContextMenuStrip();
					ChartActionProcessor.BuildContextMenu(menu, list, chart);
					return menu;
				}
			}

			return base.GetContextMenu(e, chart);
		}

		private void FillMoreMenu() {
			var l = new List<ToolStripMenuItem>();
			// One submenu per hidden plate, in allPlates order, titled with the plate's text name.
			foreach (var p in allPlates) {
				if (!p.CanDraw) {
					var submenu = new ToolStripMenuItem(p.getTextName());
					submenu.DropDownItems.AddRange(CreatePlateMenuItems(p).ToArray());
					l.Add(submenu);
				}
			}
			moreMenu.Items.AddRange(l.ToArray());
		}

		/// <summary>
		/// Each item's Tag holds either a chart action or a plain Action, and OnPlateMenuItemClick
		/// dispatches on that type. Overlay plates get an extra selection toggle through
		/// PlateSelectionToggle. A VWAP plate gets no items, so its submenu stays empty.
		/// </summary>
		private List<ToolStripMenuItem> CreatePlateMenuItems(BasePlate plate) {
			var l = new PlateToolbar.PlateSelectionToggle();
			l.plate = plate;
			var r = new List<ToolStripMenuItem>();

			if (l.plate is global::IndicatorPlate) {
				var a = ContextMenuFactory.Create(MenuAction.IndicatorVisibility, ((global::IndicatorPlate)l.plate).Renderer, true);
				r.Add(new ToolStripMenuItem(Localization2.Translate("chart.menu.PlateIndicatorVisible")) { Tag = a });
				a = ContextMenuFactory.Create(MenuAction.IndicatorSettings, ((global::IndicatorPlate)l.plate).Renderer, true);
				r.Add(new ToolStripMenuItem(Localization2.Translate("chart.menu.PlateIndicatorSettings")) { Tag = a });
				a = ContextMenuFactory.Create(MenuAction.IndicatorRemove, ((global::IndicatorPlate)l.plate).Renderer, true);
				r.Add(new ToolStripMenuItem(Localization2.Translate("chart.menu.PlateIndicatorRemove")) { Tag = a });
			} else if (l.plate is OverlayPlate) {
				var a = ContextMenuFactory.Create(MenuAction.OverlayVisibility, ((OverlayPlate)l.plate).Overlay, true);
				r.Add(new ToolStripMenuItem(Localization2.Translate("chart.menu.PlateOverlayVisible")) { Tag = a });
				a = ContextMenuFactory.Create(MenuAction.OverlaySettings, ((OverlayPlate)l.plate).Overlay, true);
				r.Add(new ToolStripMenuItem(Localization2.Translate("chart.menu.PlateOverlaySettings")) { Tag = a });
				a = ContextMenuFactory.Create(MenuAction.OverlayRemove, ((OverlayPlate)l.plate).Overlay, true);
				r.Add(new ToolStripMenuItem(Localization2.Translate("chart.menu.PlateOverlayRemove")) { Tag = a });
				r.Add(new ToolStripMenuItem(Localization2.Translate("chart.menu.PlateIndicatorOverlay.Selection")) { Tag = new Action(l.ToggleSelection) });
			}

			// The items are rebuilt on every opening of the more menu, so each new item gets the
			// handler once.
			foreach (var m in r) {
				m.Click += OnPlateMenuItemClick;
			}
			return r;
		}

		private void OnPlateMenuItemClick(object sender, EventArgs e) {
			ToolStripMenuItem mi = sender as ToolStripMenuItem;
			if (mi == null) return;

			// A plain Action runs directly (the selection toggle); a chart action goes to the
			// chart's action processor.
			if (mi.Tag is Action) {
				((Action)mi.Tag).Invoke();
			} else if (mi.Tag is ContextMenuFactory) {
				ownerChart.ActionProcessor.ProcessAdvancedChartAction((ContextMenuFactory)mi.Tag, false);
			}
		}

		public override void Dispose() {
			// ClearPlates disposes the indicator and overlay plates; the VWAP plate is not
			// disposed here.
			ClearPlates();
			ownerChart = null;
			base.Dispose();
		}

		private sealed partial class OverlayPlateMatcher {
			/// <summary>
			/// Carries the target overlay into a Predicate for List.FindIndex; MatchesOverlay
			/// compares each plate's Overlay with it using ==.
			/// </summary>
			public OverlayPlateMatcher() { }

			internal bool MatchesOverlay(OverlayPlate m) {
				return m.Overlay == overlay;
			}

        #region Fields

        protected internal InstrumentChartController overlay;

        #endregion
    }

		private sealed partial class IndicatorPlateMatcher {
			/// <summary>
			/// Carries the target renderer into a Predicate for List.FindIndex; MatchesRenderer
			/// compares each plate's Renderer with it using ==.
			/// </summary>
			public IndicatorPlateMatcher() { }

			internal bool MatchesRenderer(global::IndicatorPlate m) {
				return m.Renderer == renderer;
			}

        #region Fields

        protected internal AdvancedChartBaseIndicatorRenderer renderer;

        #endregion
    }

		private sealed partial class PlateSelectionToggle {
			/// <summary>
			/// Holds one plate so a more-menu item can flip that plate's Selected flag when it is
			/// clicked.
			/// </summary>
			public PlateSelectionToggle() { }

			internal void ToggleSelection() {
				plate.Selected = !plate.Selected;
			}

			internal BasePlate plate;
		}

        #region Fields

        /// <summary>
        /// The button rectangle hit by the last left press; Rectangle.Empty when the press hit no
        /// button.
        /// </summary>
        protected internal Rectangle activeHitArea;
        /// <summary>
        /// Rebuilt only by the setters and ClearPlates; LayoutPlates sets CanDraw and Bounds on its
        /// items.
        /// </summary>
        protected internal List<BasePlate> allPlates;
        protected internal SolidBrush backgroundBrush;
        protected internal int chartWindowIndex;
        protected internal SolidBrush hoverBrush;
        protected internal List<global::IndicatorPlate> indicatorPlates;
        /// <summary>The plate of the VWAP study (null when none).</summary>
        protected internal VwapPlate vwapPlate;
        /// <summary>The drop-down of the plates that do not fit the bar.</summary>
        protected internal static ContextMenuStrip moreMenu;
        protected internal bool isMoreHovered;
        /// <summary>
        /// Set through Bounds; its X is not used by the layout, which starts at the chart window's
        /// left edge.
        /// </summary>
        protected internal Rectangle layoutBounds;
        /// <summary>
        /// The size stays 22x22, and LayoutPlates moves its Location after the last placed plate on
        /// every paint.
        /// </summary>
        protected internal Rectangle moreButtonBounds;
        /// <summary>
        /// Passed to each plate's Draw; set to Point.Empty when the mouse leaves.
        /// </summary>
        protected internal Point mouseLocation;
        protected internal List<OverlayPlate> overlayPlates;
        protected internal AdvancedChartControl ownerChart;
        /// <summary>The index of the chart window the toolbar lies in (the chart sets it; the layout starts the plates at that window's plot area).</summary>
        public int WindowIndex { get { return chartWindowIndex; } set { chartWindowIndex = value; } }

        #endregion

        #region Fields

        /// <summary>
        /// Reset to Nothing on every press and release. PlateDraggyDropping makes moves count as
        /// handled and blocks the button actions on release.
        /// </summary>
        protected internal DragState dragState;

        #endregion

        #region Fields the code above uses

        protected internal Bitmap moreHoverIcon;
        protected internal Bitmap moreIcon;

        #endregion
    }

	//======================================================================================
	public partial class ZoomSelectionTool : ChartIndicatorBase {
		/// <summary>
		/// The cast yields null for any chart that is not an AdvancedChartControl; ProcessMouseUp
		/// and GetCursor then read chartHost.
		/// </summary>
		public ZoomSelectionTool(global::ChartControl chart) {
			chartHost = chart as AdvancedChartControl;
		}

		/// <summary>
		/// Point.IsEmpty is true at (0,0), so a drag point at the origin counts as unset. A drag to
		/// the left or up gives a negative side: start (100,80) and end (40,200) give width -60 and
		/// height 120, which NormalizeRect receives.
		/// </summary>
		private Rectangle SelectionRectangle {
			get {
				if (zoomStart.IsEmpty || zoomEnd.IsEmpty) {
					return Rectangle.Empty;
				}
				return ChartDrawingUtils.NormalizeRect(new Rectangle(zoomStart.X, zoomStart.Y, zoomEnd.X - zoomStart.X, zoomEnd.Y - zoomStart.Y));
			}
		}

		/// <summary>
		/// The red outline appears only while zoom is armed and a press has been recorded; moves
		/// inside the object set NeedRedraw to repaint it.
		/// </summary>
		public override void Draw(System.Drawing.Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null) {
			if (isZoomEnabled && !zoomStart.IsEmpty) {
				gr.DrawRectangle(Pens.Red, SelectionRectangle);
			}
		}

		public override bool ProcessMouseDown(ChartHitMouseEventArgs e) {
			if (e.Button != MouseButtons.Left) {
				return base.ProcessMouseDown(e);
			}
			// The start point is recorded on every left press, armed or not. The press is absorbed
			// only when zoom is armed and the press lies in the object's client rectangle.
			zoomStart = e.Location;
			if (isZoomEnabled && e.CursorInObject != null) {
				if (e.CursorInObject.ClientRectangle.Contains(e.Location)) {
					return true; // absorb event
				}
			}
			return base.ProcessMouseDown(e);
		}

		public override bool ProcessMouseMove(ChartHitMouseEventArgs e) {
			// While armed and inside the object, every move updates the end point and is absorbed,
			// even before any press. A redraw is requested only once a drag has started.
			if (isZoomEnabled && e.CursorInObject != null) {
				if (e.CursorInObject.ClientRectangle.Contains(e.Location)) {
					zoomEnd = e.Location;
					if (!zoomStart.IsEmpty) {
						e.NeedRedraw = true;
					}
					return true; // absorb event
				}
			}
			// Outside the armed area, a stale end point is cleared when no drag is under way.
			if (zoomStart == Point.Empty) {
				zoomEnd = Point.Empty;
			}
			return base.ProcessMouseMove(e);
		}

		public override bool ProcessMouseUp(ChartHitMouseEventArgs e) {
			// The rectangle and the start point are captured before both points are cleared, since
			// SelectionRectangle is empty once they are cleared.
			var r = SelectionRectangle;
            Point delta = zoomStart;
            zoomStart = Point.Empty;
			zoomEnd = Point.Empty;
			if (isZoomEnabled && e.CursorInObject != null) {
				if (e.CursorInObject.ClientRectangle.Contains(e.Location)) {
					if (!r.IsEmpty) {
						// Both sides must exceed one pixel: a 1x50 drag is dropped and zoom stays
						// armed. A real zoom also disarms the tool, so each arming gives one zoom.
						if (r.Width > 1 && r.Height > 1) {
							chartHost.ZoomToRectangle(r, delta);
							isZoomEnabled = false;
						}
					}
					return true; // absorb event
				}
			}
			return base.ProcessMouseUp(e);
		}

		public override void ProcessMouseLeave(EventArgs e) {
			base.ProcessMouseLeave(e);
			// Leaving the control abandons any drag in progress.
			zoomStart = Point.Empty;
			zoomEnd = Point.Empty;
		}

		internal override Cursor GetCursor(ChartHitMouseEventArgs e) {
            if (isZoomEnabled && e.CursorInObject != null) {
                if (e.CursorInObject.ClientRectangle.Contains(e.Location)) {
                    // The cross cursor shows only while armed, inside the object and over the
                    // client rectangle of some chart window.
                    foreach (ChartWindow window in chartHost.WindowsContainer.Windows) {
                        if (window.ClientRectangle.Contains(e.Location))
                            return Cursors.Cross;
                    }
                }
            }

            return null;
		}

        #region Fields

        protected internal AdvancedChartControl chartHost;
        protected internal bool isZoomEnabled;

        /// <summary>
        /// Rectangle zoom is armed (the chart's RectZoom command); one zoom switches it off.
        /// </summary>
        public override bool Enabled { get => isZoomEnabled; set => isZoomEnabled = value; }
        /// <summary>
        /// zoomEnd and zoomStart use Point.Empty as "not set"; every release and every mouse-leave
        /// clears both.
        /// </summary>
        protected internal Point zoomEnd;
        protected internal Point zoomStart;

        #endregion
    }
}
