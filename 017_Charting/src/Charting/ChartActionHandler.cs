/*
 * Carries out chart context-menu and toolbar actions and describes how each should appear, for a
 * chart that is treated as a ForwardCurveChart. ProcessAdvancedChartAction switches on the action
 * kind and changes window, info-window, grid, crosshair or tool state, or forwards the request to
 * the chart's panelActions. GetAdvancedChartActionState builds the matching ActionState with text
 * keys and selected, enabled or visible flags. The zoom, reset and scaling-by-rectangle actions
 * call back into both methods. The ZoomInWasReset flag carries state between a zoom-in that turned
 * scaling-by-rectangle off and a later zoom-out that turns it back on.
 */
using System;
using System.Collections;

using AdvancedChart;
using Localization;

namespace Charting
{
	public class ChartActionHandler : ChartAdvancedModeManager
	{
		public ChartActionHandler(ChartControlBase chart) : base(chart) { }

		/// <summary>
		/// Returns true only when a zoom, reset or scaling-by-rectangle action reports a change;
		/// every other kind returns false. For every non-null action, including kinds with no case,
		/// the main view is redrawn once at the end.
		/// </summary>
		public override bool ProcessAdvancedChartAction(MenuItemFactory action, bool recursive = false)
		{
			if (action == null)
			{
				return false;
			}

			// Only SwitchScalingByRect reads this value; a bool Param forces the new state, and
			// any other Param makes that action toggle.
			bool? flagVal = null;
			if(action.Param is bool)
			{
				flagVal = (bool)action.Param;
			}

			bool retval = false;
			bool switched = false;

			Hashtable advParams = new Hashtable();

			InfoWindow infoWindow2;

			switch (action.Action)
			{
				case MenuItemKind.PriceScaleSetAutoMode:
					ChartWindow2 window = action.Param as ChartWindow2;
					if (window != null)
					{
						window.isAutoScaled = true;
					}
					break;
				case MenuItemKind.PriceScaleSetManualMode:
					ChartWindow2 window1 = action.Param as ChartWindow2;
					if (window1 != null)
					{
						window1.isAutoScaled = false;
					}
					break;
				case MenuItemKind.PriceScaleSetType:
					// Param here is an array holding the new display mode, the chart settings and
					// the window, in that order.
					PriceDisplayMode newType = (PriceDisplayMode)((object[])action.Param)[0];
					IChartSettings info5 = (IChartSettings)((object[])action.Param)[1];
					ChartWindow2 window2 = (ChartWindow2)((object[])action.Param)[2];
					PriceDisplayMode prevType;

					prevType = info5.ScaleType;
					
					info5.ScaleType = newType;

					// An auto-scaled window recomputes its range on its own, so only a manual
					// range has to be converted into the new mode's units.
					if (!window2.isAutoScaled && prevType != newType)
					{
						ValueConverter curConverter = null;

						// Absolute mode has no converter, so curConverter stays null when leaving
						// it.
						if (prevType == PriceDisplayMode.Relative)
						{
							curConverter = info5.RelativeConverter;
						}
						else if (prevType == PriceDisplayMode.Log)
						{
							curConverter = info5.LogConverter;
						}

						ValueConverter newConverter = null;

						// Only Relative gets a target converter, so switching into Absolute or Log
						// passes null as the new converter.
						if (info5.ScaleType == PriceDisplayMode.Relative)
						{
							newConverter = info5.RelativeConverter;
						}
						if (newConverter != null)
						{
							// The relative converter's base price is set from the panel's basis
							// before conversion, so the manual bounds are expressed relative to
							// that basis.
							double? basis = (chart as ForwardCurveChart).panelActions.GetBasisValue();
							if (basis.HasValue)
							{
								newConverter.BasePrice = basis.Value;
							}
						}
						// Both bounds go through the same old-to-new conversion, so the visible
						// band keeps its position in the new units.
						window2.FminFloatY = ValueConverter.Chop(window2.FminFloatY, curConverter, newConverter);
						window2.FmaxFloatY = ValueConverter.Chop(window2.FmaxFloatY, curConverter, newConverter);
					}
					(chart as ForwardCurveChart).panelActions.SetDataType(info5.ScaleType == PriceDisplayMode.Absolute);
					chart.UpdateMainView();
					if (chart.AllWindows != null)
					{
						foreach (WindowsContainer wnd in chart.AllWindows)
						{
							wnd.LayoutWindows();
						}
					}
					
					break;
				case MenuItemKind.InfoWindowDisplayVariant:
					infoWindow2 = chart?.MainWindow.windowsContainer.AdvancedChart.InfoWindow;
					// A given variant is applied directly; with no Param the item toggles between
					// attached-to-cursor and separate window, and any other mode, Hidden included,
					// becomes attached-to-cursor.
					if (action.Param != null)
					{
						if (infoWindow2 != null) infoWindow2.Mode = (InfoWindow.DisplayVariant)action.Param;
					}
					else if(infoWindow2 != null)
					{
						if (infoWindow2.Mode == InfoWindow.DisplayVariant.AttachedToCursor) infoWindow2.Mode = InfoWindow.DisplayVariant.SeparateWindow;
						else infoWindow2.Mode = InfoWindow.DisplayVariant.AttachedToCursor;
					}
					break;
				// Param must be the InfoWindow itself here and in the short-mode toggle below.
				case MenuItemKind.HideInfoWindow:
					((InfoWindow)action.Param).Mode = InfoWindow.DisplayVariant.Hidden;
					break;
				case MenuItemKind.ToggleInfoWindowDisplayMode:
					((InfoWindow)action.Param).ShortMode = ((InfoWindow)action.Param).ShortMode ? false : true;
					break;
				case MenuItemKind.SettingsInfoWindow:
					// Opens the panel settings screen with a default page index passed in the
					// parameter table.
					advParams["PanelSettingsDefaultPage"] = 8;
					(chart as ForwardCurveChart).panelActions.ShowScreen(ChartScreenKind.TrPanel, advParams);
					break;
				case MenuItemKind.MainLayerSettings:
					if (action.Param is ActionId && chart != null)
					{
						ActionId mls = (ActionId)action.Param;
						switch (mls)
						{
							case ActionId.GridTime:
								(chart as ForwardCurveChart).timeScaleSettings.Visible = !(chart as ForwardCurveChart).timeScaleSettings.Visible;
								break;
							case ActionId.GridPrice:
								(chart as ForwardCurveChart).priceScaleSettings.Visible = !(chart as ForwardCurveChart).priceScaleSettings.Visible;
								break;
							// The crosshair and the pointer flag are both set to the inverse of
							// the current crosshair visibility, so they stay in step.
							case ActionId.Crosshair:
								(chart as ForwardCurveChart).trackCursorRenderer.Visible = (chart as ForwardCurveChart).trackCursorRenderer.IRBPointerVisible
									= !(chart as ForwardCurveChart).trackCursorRenderer.Visible;
								break;
						}
					}
					break;
				case MenuItemKind.Refresh:
					if (chart != null) (chart as ForwardCurveChart).panelActions.RefreshData();
					break;
				case MenuItemKind.ShowLayerManager:
					(chart as ForwardCurveChart).panelActions.ShowScreen(ChartScreenKind.TrPanel, null);
					break;
				case MenuItemKind.SetDefaultInfoWindowLocation:
					infoWindow2 = chart?.MainWindow.windowsContainer.AdvancedChart.InfoWindow;
					if (infoWindow2 != null) infoWindow2.DockToWindow(chart.MainWindow);
					break;
				case MenuItemKind.ChartScale:
					if (chart != null && action.Param is DragDirection)
					{
						switch ((DragDirection)action.Param)
						{
							// After a zoom-in, the ResetZoom state is read; it mirrors the
							// scaling-by-rectangle state. If no further zoom-in is possible and
							// that mode is on, ResetChart turns it off and ZoomInWasReset records
							// whether it changed.
							case DragDirection.ZoomIn:
								chart.MainWindow.ZoomIn();
								chart.CheckAndSeti1(chart.MainWindow.tfiRightBorder, false);
								ActionState iaca = GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.ChartScale, DragDirection.ResetZoom, true));
								if (!chart.MainWindow.CanZoomIn && iaca.IsSelected)
								{
									ZoomInWasReset = ProcessAdvancedChartAction(MenuItemFactory.Create(MenuItemKind.ResetChart, true, true), true);
								}
								retval = true;
								break;
							// A zoom-out following such a reset clears the flag and sends
							// ResetZoom, which turns scaling-by-rectangle back on when zoom-in is
							// possible again.
							case DragDirection.ZoomOut:
								chart.MainWindow.ZoomOut();
								chart.CheckAndSeti1(chart.MainWindow.tfiRightBorder, false);
								if (ZoomInWasReset)
								{
									ZoomInWasReset = false;
									ProcessAdvancedChartAction(MenuItemFactory.Create(MenuItemKind.ChartScale, DragDirection.ResetZoom, true));
								}
								retval = true;
								break;
							// Nothing happens at the deepest zoom step. Otherwise an active
							// scaling-by-rectangle mode is turned off through ResetChart, and an
							// inactive one is toggled on, because the null Param makes
							// SwitchScalingByRect toggle.
							case DragDirection.ResetZoom:
								if (chart.MainWindow.CanZoomIn)
								{
									if ((chart as ForwardCurveChart).toolState.ScalingByRect)
									{
										retval = ProcessAdvancedChartAction(MenuItemFactory.Create(MenuItemKind.ResetChart, true, true));
									}
									else
									{
										retval = ProcessAdvancedChartAction(MenuItemFactory.Create(MenuItemKind.SwitchScalingByRect, null, true));
									}
								}
								break;
							default:
								retval = false;
								break;
						}
					}
					break;
				case MenuItemKind.SwitchScalingByRect:
					// Reports a change only when the new value differs. For example, a state of
					// true with Param false gives switched false and retval true, while a state of
					// false with Param false gives retval false.
					switched = flagVal.HasValue ? flagVal.Value : !(chart as ForwardCurveChart).toolState.ScalingByRect;
					retval = !((chart as ForwardCurveChart).toolState.ScalingByRect == switched);
					(chart as ForwardCurveChart).toolState.ScalingByRect = switched;
					break;
				case MenuItemKind.AddSymbol:
					(chart as ForwardCurveChart).panelActions.AddSymbol();
					break;
				case MenuItemKind.RemoveSymbol:
					(chart as ForwardCurveChart).panelActions.RemoveSymbol(((ISelectableSeries)action.Param).Id);
					break;
				case MenuItemKind.ChangeLineStyle:
					ISelectableSeries series = (ISelectableSeries)action.Param;
					(chart as ForwardCurveChart).panelActions.ChangeLineColor(series.Id, new LineStyle(series.Color, series.Style, series.Width));
					break;
				case MenuItemKind.ResetChart:
					// Resetting means forcing scaling-by-rectangle off, and the result is true
					// only if it was on.
					retval = ProcessAdvancedChartAction(MenuItemFactory.Create(MenuItemKind.SwitchScalingByRect, false, true), true);
					break;
				case MenuItemKind.ChangeSymbol:
					(chart as ForwardCurveChart).panelActions.ChangeSymbol(((ISelectableSeries)action.Param).Id);
					break;
			}

			chart.UpdateMainView();

			return retval;
		}

		/// <summary>
		/// Returns null for a null action and otherwise a new ActionState. Kinds with no case keep
		/// the ActionState defaults.
		/// </summary>
		public override ActionState GetAdvancedChartActionState(MenuItemFactory action)
		{
			if (action == null)
			{
				return null;
			}
			ActionState retval = new ActionState();

			InfoWindow info;

			switch (action.Action)
			{
				case MenuItemKind.PriceScaleSetAutoMode:
					ChartWindow2 window = action.Param as ChartWindow2;
					if (window != null)
					{
						retval.IsSelected = window.isAutoScaled;
					}
					retval.Text = "chart.priceScaleContextMenu.AutoScale";
					retval.TooltipText = "chart.chartWindowManager.SetManual";
					break;
				case MenuItemKind.PriceScaleSetManualMode:
					ChartWindow2 window1 = action.Param as ChartWindow2;
					if (window1 != null)
					{
						retval.IsSelected = !window1.isAutoScaled;
					}
					retval.Text = "chart.priceScaleContextMenu.ManualScale";
					retval.TooltipText = "chart.chartWindowManager.SetAuto";
					break;
				case MenuItemKind.PriceScaleSetType:
					// Param is the same three-element array used when the type is applied, so each
					// menu entry describes one candidate mode.
					object[] obj = action.Param as object[];
					if (obj != null)
					{
						IChartSettings ps = obj[1] as IChartSettings;
						if (obj[0] is PriceDisplayMode)
						{
							switch ((PriceDisplayMode)obj[0])
							{ 
								case PriceDisplayMode.Absolute:
									retval.Text = "property.GraphicType.Absolute";
									break;
								case PriceDisplayMode.Relative:
									retval.Text = "property.GraphicType.Relative";
									// Relative is offered only when the chart allows it, and Log
									// is kept out of view.
									retval.IsEnabled = ((ForwardCurveChart)chart).allowRelativeScale;
									break;
								case PriceDisplayMode.Log:
									retval.Text = "property.GraphicType.Log";
									retval.IsVisible = false;
									break;
							}
						}

						// Marks the entry whose mode equals the settings' current scale type; with
						// no settings, nothing is selected.
						retval.IsSelected = ps == null ? false : ps.ScaleType == (PriceDisplayMode)obj[0];
					}
					break;
				case MenuItemKind.InfoWindow:
					retval.Text = "chart.infowindow.infoWindow";
					break;
				case MenuItemKind.InfoWindowDisplayVariant:
					info = chart?.MainWindow.windowsContainer.AdvancedChart.InfoWindow;

					// With a variant Param this describes one entry of a variant list; without one
					// it describes the single toggle handled in ProcessAdvancedChartAction,
					// selected while the window is attached to the cursor.
					if (action.Param is InfoWindow.DisplayVariant)
					{
						switch ((InfoWindow.DisplayVariant)action.Param)
						{
							case InfoWindow.DisplayVariant.AttachedToCursor:
								retval.Text = "chart.infoWindow.displayVariants.AttachedToCursor";
								break;
							case InfoWindow.DisplayVariant.SeparateWindow:
								retval.Text = "chart.infoWindow.displayVariants.SeparateWindow";
								break;
							case InfoWindow.DisplayVariant.Hidden:
								retval.Text = "chart.infoWindow.displayVariants.Hidden";
								break;
						}
						if (info != null && info.Mode == (InfoWindow.DisplayVariant)action.Param) retval.IsSelected = true;
					}
					else
					{
						retval.Text = "chart.infoWindow.contextMenu.attachToCursor";
						if (info != null && info.Mode == InfoWindow.DisplayVariant.AttachedToCursor) retval.IsSelected = true;
					}
					break;
				case MenuItemKind.HideInfoWindow:
					retval.Text = "chart.menu.InfoWindowHide";
					if(action.Param is InfoWindow)
					{
						retval.IsSelected = ((InfoWindow)action.Param).Mode == InfoWindow.DisplayVariant.Hidden;
					}					
					break;
				case MenuItemKind.ToggleInfoWindowDisplayMode:
					retval.Text = "chart.menu.InfoWindowShortMode";
					if (action.Param is InfoWindow)
					{
						retval.IsSelected = ((InfoWindow)action.Param).ShortMode;
					}	
					break;
				case MenuItemKind.SettingsInfoWindow:
					retval.Text = "chart.menu.InfoWindowSettings";
					break;
				case MenuItemKind.MainLayerSettings:
					if (action.Param is ActionId && chart != null)
					{
						switch ((ActionId)action.Param)
						{
							case ActionId.GridTime:
								retval.Text = "chart.mainlayer.gridTime";
								retval.IsSelected = (chart as ForwardCurveChart).timeScaleSettings.Visible;
								break;
							case ActionId.GridPrice:
								retval.Text = "chart.mainlayer.gridPrice";
								retval.IsSelected = (chart as ForwardCurveChart).priceScaleSettings.Visible;
								break;
							case ActionId.Crosshair:
								retval.Text = "chart.mainlayer.crosshair";
								retval.IsSelected = (chart as ForwardCurveChart).trackCursorRenderer.Visible;
								break;
						}
					}
					else
					{
						retval.Text = "chart.view";
					}
					break;
				case MenuItemKind.Refresh:
					retval.Text = "chart.refresh";
					break;
				case MenuItemKind.AddSymbol:
					retval.Text = "panel.forwardCurve.addButton.ToolTip";
					retval.IsEnabled = (chart as ForwardCurveChart).canAddSymbol;
					break;
				case MenuItemKind.ShowLayerManager:
					retval.Text = "chart.layerManager";
					break;
				case MenuItemKind.SetDefaultInfoWindowLocation:
					retval.Text = "chart.infowindow.infoWindow.defaultLocation";
					break;
				case MenuItemKind.ChartScale:
					if (chart != null && action.Param is DragDirection)
					{
						switch ((DragDirection)action.Param)
						{
							case DragDirection.ZoomIn:
								retval.TooltipText = "chart.chartScroll.zoomInButton";
								retval.IsEnabled = chart.MainWindow != null && chart.MainWindow.CanZoomIn;
								break;
							case DragDirection.ZoomOut:
								retval.TooltipText = "chart.chartScroll.zoomOutButton";
								retval.IsEnabled = chart.MainWindow != null && chart.MainWindow.CanZoomOut;
								break;
							case DragDirection.ResetZoom:
								// The reset button takes its whole state from the
								// scaling-by-rectangle entry of the chart's action processor, so
								// it shows as selected while that mode is on.
								retval = chart.ActionProcessor.GetAdvancedChartActionState(MenuItemFactory.Create(MenuItemKind.SwitchScalingByRect, null, true));
								break;
						}
					}
					break;
				case MenuItemKind.SwitchScalingByRect:
					retval.TooltipText = "chart.tools.ScalingByRect";
					retval.IsSelected = (chart as ForwardCurveChart).toolState.ScalingByRect;
					// Tag exposes whether the last zoom-in turned scaling-by-rectangle off, which
					// lets callers see the pending re-enable on zoom-out.
					retval.Tag = ZoomInWasReset;
					break;

				case MenuItemKind.RemoveSymbol:
					retval.Text = "chart.renderers.deleteSelected";
					retval.IsEnabled = (action.Param as ISelectableSeries).IsRemovable;
					break;

				case MenuItemKind.ChangeSymbol:
					retval.Text = "panel.forwardCurve.chart.changeSymbol";
					break;
			}

			return retval;
		}
	}
}
