// The instrument series the panel names ChartDataCollection is the program's bar store.
using ChartDataCollection = Charting3.ChartHost;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Controls2;
using Resources;
using Charting;
using Instruments2;
using Parties;
using Screens;
using Bindings2;
using static FeatureToggles;
using Mvc;
using ChartCommands;
using KeyboardInput;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using ChartElement = Charting.ChartIndicatorBase;
// The chart control itself (the casts call its HasCorrectData, RefreshChart, CancelAction).
using ChartHost = Charting.AdvancedChartControl;

namespace App.Panels
{
    using App.Shared;
	using InstrumentCache = App.DataSource.InstrumentCache;
	// The chart model's change keys (the chart's settings: title = instrument, periods = time frame ...).
	using AdvancedChartModelItem = global::Charting.ChartPropertyKey;
	// The order an inline edit changes (what the modify request is made for).
	using OrderBase = global::OrderTypes.PositionBase;
	[ScreenName("AdvancedChartPanel")]
	internal partial class AdvancedChartPanel2 : ApplicationPanelBase, IChartPanel, VisualTradingController, IPanelLinking, IMVCModelListener<AdvancedChartModelItem>, ICommandHandler<ChartsExecutorTarget>, IChartQuantityHost
	{
		/// <summary>
		/// Refreshes which toolbar buttons and chart overlays are shown, from the user's function
		/// rights and the instrument type. It re-runs itself on the UI thread when called from
		/// another thread, because it touches controls. Index instruments count as unavailable for
		/// every feature below, and with no instrument nothing is unavailable. Overlays are only
		/// ever hidden or disallowed here, never turned back on; the analyse tools button is the
		/// one item whose Visible and Enabled are set both ways.
		/// </summary>
		protected void UpdateToolbarVisibility()
		{
			if (InvokeRequired)
			{
				// Control.Invoke blocks the calling thread until the UI thread has run the update.
				Invoke((Delegate)new Action(UpdateToolbarVisibility));
			}
			else
			{
				global::Trading.Orders.IInstrument instrument = Instrument;
				bool featuresUnavailable;
				if (instrument == null)
				{
					featuresUnavailable = false;
				}
				else
				{
					featuresUnavailable = instrument.InstrType == InstrumentTypeEnum.INDICES;
				}
				// The analyse tools button shows only when chart functions are enabled and the
				// button is not in ForbiddenButtons; the result is kept in analyseToolsVisible.
				if (!HasChartFunctionEnabled())
				{
					analyseToolsVisible = false;
				}
				else
				{
					analyseToolsVisible = !ForbiddenButtons.Contains(AdvancedChartToolbarButtonsType.AnalyseTools);
				}
				if (analyseToolsButton != null)
				{
					analyseToolsButton.Enabled = !featuresUnavailable;
					analyseToolsButton.Visible = analyseToolsVisible;
				}
				// The layout is refreshed before the early return for a missing chart control, so
				// the toolbar is arranged even when no chart exists yet.
				UpdateToolBarLayout();
				if (chartControl == null)
				{
					return;
				}
				// Each overlay below follows one rule: it is hidden (or marked not allowed) when
				// its function right is missing or the instrument is an index. The null checks
				// skip overlays the chart has not made.
				if (chartControl.DragRenderer != null && (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_BAR_PATTERN") || featuresUnavailable))
				{
					chartControl.DragRenderer.Visible = false;
				}
				// The three volume profile views share one right and are hidden together.
				if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_PROFILE") || featuresUnavailable)
				{
					if (chartControl.FillVolumeProfile != null)
					{
						chartControl.FillVolumeProfile.Visible = false;
					}
					if (chartControl.LeftVolumeProfile != null)
					{
						chartControl.LeftVolumeProfile.Visible = false;
					}
					if (chartControl.RightVolumeProfile != null)
					{
						chartControl.RightVolumeProfile.Visible = false;
					}
				}
				if (chartControl.OrderRenderer != null && (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_BAR_STATISTIC") || featuresUnavailable))
				{
					chartControl.OrderRenderer.Visible = false;
				}
				if (chartControl.ChangeSymbolRenderer != null && (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_SEASONALITY") || featuresUnavailable))
				{
					chartControl.ChangeSymbolRenderer.Visible = false;
				}
				// These two items get Allowed = false instead of being hidden; ApplyCashUpdate
				// passes priceStatisticItem.Allowed to the price statistic view and hands
				// timeAndSalesItem to the controller.
				if (priceStatisticItem != null && (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_PRICE_STATISTIC") || featuresUnavailable))
				{
					priceStatisticItem.Allowed = false;
				}
				if (timeAndSalesItem != null && (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_TIME_AND_SALES") || featuresUnavailable))
				{
					timeAndSalesItem.Allowed = false;
				}
				if (chartControl.CrosshairRenderer != null && (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VWAP") || featuresUnavailable))
				{
					chartControl.CrosshairRenderer.Visible = false;
				}
				if (chartControl.MarkerRenderer != null && (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_DOTS") || featuresUnavailable))
				{
					chartControl.MarkerRenderer.Visible = false;
				}
				UpdateChartVisibility();
			}
		}

		/// <summary>
		/// Asks the time and sales controller for data between two UTC times, for the current
		/// instrument and the chart's period. It does nothing without a controller.
		/// </summary>
		private void RequestDataRange(DateTime leftUTC, DateTime rightUTC)
		{
			if (timeAndSalesController == null)
			{
				return;
			}
			bool value;
			// The null-conditional chain yields null if the chart, its data or its quotes are
			// missing, and GetValueOrDefault turns that into false; the period passed is null in
			// the same case.
			bool? isHistorical = chartControl?.GetChartData()?.Quotes?.IsHistorical();
			value = isHistorical.GetValueOrDefault();
			timeAndSalesController.LoadData(Instrument, leftUTC, rightUTC, chartControl?.GetChartData()?.Period, value);
		}

		/// <summary>
		/// Each bound is truncated to a long and decoded with DateTime.FromBinary, which reads the
		/// top two bits as the DateTimeKind; a plain tick count with those bits clear gives an
		/// Unspecified time of that many ticks.
		/// </summary>
		private void RequestDataRangeFromTicks(double leftUTC, double rightUTC)
		{
			RequestDataRange(DateTime.FromBinary((long)leftUTC), DateTime.FromBinary((long)rightUTC));
		}

		/// <summary>
		/// A key press is ignored while neither the panel nor a child has focus, but a release
		/// always goes through, so a modifier released after focus moved away still reaches the
		/// chart.
		/// </summary>
		public override void OnModifierKeyPressed(Keys KeysPressed, bool keyDown)
		{
			if (!(keyDown && !this.ContainsFocus))
			{
				chartControl.OnControlKeyState(KeysPressed, keyDown);
				RefreshCursorState();
			}
		}

		/// <summary>
		/// Reacts to a chart model change by the key of the changed item; other keys are ignored.
		/// Nothing happens until the chart control exists. Once its handle is created the work runs
		/// on the chart's thread through Invoke; before that it runs directly on the caller's
		/// thread.
		/// </summary>
		public virtual void MVCModelItemChanged(ChartItems.IChartItem<AdvancedChartModelItem> item)
		{
			if (chartControl == null)
			{
				return;
			}
			MethodInvoker update = delegate
			{
				AdvancedChartModelItem changedItem = item.GetKey();
				switch (changedItem)
				{
				case AdvancedChartModelItem.Title:
					if (panelHeader != null)
					{
						panelHeader.Title = chartControl.GetTitle();
					}
					// The panel name is updated through ComboBoxHelper.UiThreadControl, so that
					// control's own thread check is made here, separate from the chart's Invoke.
					if (ComboBoxHelper.UiThreadControl.InvokeRequired)
					{
						ComboBoxHelper.UiThreadControl.Invoke((Delegate)new Action(UpdatePanelName));
					}
					else
					{
						UpdatePanelName();
					}
					break;
				case AdvancedChartModelItem.DrawingTypes:
					// Rebuilds the list from the chart's allowed drawing types, each labelled by
					// translating "chart.tool." plus the lowercased type name, so TrendLine looks
					// up "chart.tool.trendline". The current type is then selected, and the box is
					// disabled when at most one type is allowed.
					if (drawingStyleCombobox != null)
					{
						drawingStyleCombobox.Items.Clear();
						List<AdvancedChartDrawingType> drawingTypes = chartControl.ViewSettings.allowedDrawingTypes;
						foreach (AdvancedChartDrawingType drawingType in drawingTypes)
						{
							drawingStyleCombobox.Items.Add((object)new Utils.ComboItem(Localization2.Translate("chart.tool." + drawingType.ToString().ToLower()), (object)drawingType));
						}
						ComboBoxHelper.SelectValue(drawingStyleCombobox, (object)chartControl.GetDrawingType());
						drawingStyleCombobox.Enabled = drawingTypes.Count > 1;
					}
					break;
				case AdvancedChartModelItem.Periods:
					if (timeFrameToolStripMenu != null)
					{
						timeFrameToolStripMenu.SelectedTimeFrame = chartControl.CurrentTimeFrame;
					}
					break;
				case AdvancedChartModelItem.Functions:
					// A change in allowed functions reruns the toolbar and overlay rules.
					UpdateToolbarVisibility();
					break;
				}
			};
			if (chartControl.Created)
			{
				chartControl.Invoke((Delegate)update);
			}
			else
			{
				update();
			}
		}

		/// <summary>
		/// Hands a fresh bar store to the price statistic view, the time and sales controller and
		/// the series legend. A null cashItem still reaches the view and the controller, with a
		/// null period and the historical flag false. The legend reads the chart control's current
		/// series, not cashItem.
		/// </summary>
		public void ApplyCashUpdate(ChartDataCollection cashItem)
		{
			if (priceStatisticView != null)
			{
				priceStatisticView.UpdateData(cashItem, (priceStatisticItem != null) ? priceStatisticItem.Allowed : false);
			}
			bool value;
			bool? isHistorical;
			if (cashItem == null)
			{
				isHistorical = null;
			}
			else
			{
				isHistorical = cashItem.Quotes?.IsHistorical();
			}
			value = isHistorical.GetValueOrDefault();
			timeAndSalesController?.LoadData(Instrument, timeAndSalesItem, cashItem?.Period, value);
			if (seriesLegend != null)
			{
				((ChartElement)seriesLegend).Series = chartControl.CurrentSeries;
				seriesLegend.RefreshLayout(-1);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Escape)
			{
				// The chart is asked to cancel its current action first. The panel closes only
				// when nothing was cancelled and the panel or its parent grid panel is detached,
				// so on a detached chart one Escape can end an action in progress and a second one
				// closes it.
				bool closePanel = !chartControl.CancelAction(ChartAction.Default) && (IsDetached || (ParentGridInnerPanel != null && ParentGridInnerPanel.IsDetached));
				// The inline editor sees the key after the close decision, and Escape is always
				// marked handled.
				OnInlineEditorKey(this, e);
				e.Handled = true;
				if (closePanel)
				{
					// The parent grid panel is closed before the panel itself.
					ParentGridInnerPanel?.Close();
					Close();
				}
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Typed characters open the instrument add screen only when the search box is hidden (or
			// not made, as on the back tester's chart), an order entry panel exists and does not have
			// focus, and no hotkey is being edited. Otherwise the key goes to the base handler.
			bool handled = symbolLookup == null || !symbolLookup.Visible;
			handled = handled && _orderEntry != null && !_orderEntry.ContainsFocus;
			handled = handled && !HotkeyManager.IsEditing();
			if (handled)
			{
				// The add screen is placed by the panel's bounds in screen coordinates; without a
				// parent, Bounds is used unchanged.
				Rectangle screenBounds = ((this.Parent != null) ? this.Parent.RectangleToScreen(this.Bounds) : this.Bounds);
				// When TryShowForKeyPress returns false, the key falls through to the base
				// handler. The two handlers either load the picked instrument or open the
				// instrument search screen.
				handled = handled && InstrumentAddScreen.TryShowForKeyPress(e.KeyChar, new Screens.InstrumentAddScreenParameter(e.KeyChar, screenBounds, new RefreshHandler(() => { LoadInstrumentAsync(); }), new RefreshHandler(OpenScreen)));
			}
			if (!handled)
			{
				base.OnKeyPress(e);
			}
		}

		/// <summary>
		/// Loads the first instrument picked in the add screen from the instrument cache, then sets
		/// Instrument, renames the panel and shows the display name in the search box. When started
		/// on the UI thread, the code after the await resumes there, so those control updates stay
		/// on it.
		/// </summary>
		public async Task LoadInstrumentAsync()
		{
			List<InstrumentDescription> instr = InstrumentAddScreen.Instance.SelectedInstruments;
			Instrument = await UserSession.Current.GetInstrumentCache().GetInstrumentAsync(instr[0]);
			UpdatePanelName();
			symbolLookup.Text = Instrument.DisplayName;
		}

		/// <summary>
		/// Opens the instrument search screen with an empty parameter table.
		/// </summary>
		internal void OpenScreen()
		{
			ShowScreen(global::Charting.ScreenType.InstrumentSearch, new Hashtable());
		}

		protected override void WndProc(ref Message m)
		{
			// For message 528 the panel takes focus if it can and neither it nor a child already
			// has it. The message then goes to the base handler as usual.
			if (m.Msg == 528 && this.CanFocus && !this.Focused && !this.ContainsFocus)
			{
				this.Focus();
			}
			base.WndProc(ref m);
		}

		public override void PopulateWaitFinish(Action callback)
		{
			// The callback is stored before populate() starts, so it is in place if populate
			// reaches InvokePopulateCallback before returning.
			populateCallback = callback;
			populate();
		}

		/// <summary>
		/// Runs the stored callback once and clears it, so later calls do nothing until
		/// PopulateWaitFinish sets a new one. If the callback throws, it stays stored.
		/// </summary>
		private void InvokePopulateCallback()
		{
			if (populateCallback != null)
			{
				populateCallback();
				populateCallback = null;
			}
		}

		/// <summary>
		/// Pushes the route's separated source mode for the current instrument to the time and
		/// sales controller, then re-lays out the legend.
		/// </summary>
		private void UpdateSeparatedSourceMode()
		{
			if (timeAndSalesController != null)
			{
				timeAndSalesController.IsSeparatedSourceMode = Route.IsSeparatedSourceMode(Instrument);
			}
			if (seriesLegend != null)
			{
				seriesLegend.RefreshLayout(-2);
			}
		}

		private void OnContentPanelResized(object sender, EventArgs e)
		{
			// Any resize or layout pass of the content panel dismisses the inline quantity editor.
			HideInlineEditor();
		}

		private void OnContentPanelLayout(object sender, EventArgs e)
		{
			HideInlineEditor();
		}

		/// <summary>
		/// Hiding removes the editor from the content panel and clears its Tag, which holds the
		/// order being edited, so a later commit finds no order. It is done only while the editor
		/// is visible.
		/// </summary>
		private void HideInlineEditor()
		{
			if (inlineQuantityEditor != null && ((Control)inlineQuantityEditor).Visible)
			{
				inlineQuantityEditor.Editor.Tag = null;
				customToolStripContainer1.ContentPanel.Controls.Remove((Control)(object)inlineQuantityEditor);
			}
		}

		private void OnInlineEditorKey(object sender, KeyEventArgs e)
		{
			// Return commits the entered quantity and then closes. Escape closes without
			// committing. Other keys leave the editor open.
			bool closeEditor = e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape;
			if (e.KeyCode == Keys.Return)
			{
				CommitInlineOrder();
			}
			if (closeEditor)
			{
				HideInlineEditor();
			}
		}

		private void CommitInlineOrder()
		{
			OrderTypes.ProtectiveOrder order = inlineQuantityEditor.Editor.Tag as OrderTypes.ProtectiveOrder;
			// A modify request is sent only when the editor holds a protective order and the
			// entered quantity differs from the order's quantity.
			if (order != null && order.GetQuantity() != (double)inlineQuantityEditor.GetEnteredQuantity())
			{
				OrderModifyRequest request = new OrderModifyRequest(order, PlacedFrom.CHART_VISUAL);
				decimal quantity = inlineQuantityEditor.GetEnteredQuantity();
				// When quantities are not entered in lots, the amount is divided by the lot size:
				// 500 entered with a lot size of 100 gives 5.
				quantity = (global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? quantity : (quantity / (decimal)order.GetInstrument().LotSize));
				request.SetQuantity((double)quantity);
				// Quantity and initial quantity are set to the same converted value.
				request.SetInitialQuantity((double)quantity);
				request.SendAsync();
			}
		}

		/// <summary>
		/// Picks the toolbar icon for a drawing type, hover or normal. The close, high and low
		/// price lines share the closePrice icon, and any unlisted type falls back to the ruler
		/// icon used by Measure.
		/// </summary>
		private Bitmap GetDrawingIcon(AdvancedChartDrawingType drawingType, bool isHover)
		{
			return drawingType switch
			{
				AdvancedChartDrawingType.HorizontalLine => isHover ? DrawingIcon("horizontalLine", true) : DrawingIcon("horizontalLine", false), 
				AdvancedChartDrawingType.HorizontalClosePrice => isHover ? DrawingIcon("closePrice", true) : DrawingIcon("closePrice", false), 
				AdvancedChartDrawingType.HorizontalHighPrice => isHover ? DrawingIcon("closePrice", true) : DrawingIcon("closePrice", false), 
				AdvancedChartDrawingType.HorizontalLowPrice => isHover ? DrawingIcon("closePrice", true) : DrawingIcon("closePrice", false), 
				AdvancedChartDrawingType.BestBidOffer => isHover ? DrawingIcon("bestBidOffer", true) : DrawingIcon("bestBidOffer", false), 
				AdvancedChartDrawingType.Measure => isHover ? DrawingIcon("ruler", true) : DrawingIcon("ruler", false), 
				AdvancedChartDrawingType.VerticalLine => isHover ? DrawingIcon("verticalLine", true) : DrawingIcon("verticalLine", false), 
				AdvancedChartDrawingType.TrendLine => isHover ? DrawingIcon("trendLine", true) : DrawingIcon("trendLine", false), 
				AdvancedChartDrawingType.Ray => isHover ? DrawingIcon("ray", true) : DrawingIcon("ray", false), 
				_ => isHover ? DrawingIcon("ruler", true) : DrawingIcon("ruler", false), 
			};
		}

		public void ProcessCommand(ChartsExecutorTarget target, params object[] parameters)
		{
			ChartsAnalyseToolsExecutorCommand operation;
			// parameters[0] holds an integer code for the analyse-tools menu's three commands, in
			// their order: 0 a click on the tool, 1 on its settings icon, 2 on its additional
			// button. Any other value acts as the click on the tool. parameters[1] is passed on
			// unchanged.
			switch ((int)parameters[0])
			{
			case 0:
				operation = ChartsAnalyseToolsExecutorCommand.ClickOnTool;
				break;
			case 1:
				operation = ChartsAnalyseToolsExecutorCommand.ClickOnToolSettings;
				break;
			case 2:
				operation = ChartsAnalyseToolsExecutorCommand.ClickOnToolAdditionalButton;
				break;
			default:
				operation = ChartsAnalyseToolsExecutorCommand.ClickOnTool;
				break;
			}
			// Only the first two parameters are read, so the array must hold at least two items.
			toolboxPanel.ProcessCommand(operation, new object[1] { parameters[1] });
		}

		public void ProcessCommand(string command, params object[] parameters)
		{
			// Parses the command name as a ChartsExecutorTarget, matching case; a numeric string
			// also parses, even one naming no defined member. Names that fail to parse are
			// ignored.
			if (Enum.TryParse<ChartsExecutorTarget>(command, out var result))
			{
				ProcessCommand(result, parameters);
			}
		}

		private void ReloadInstrument()
		{
			// Loads the add screen's current selection again, without waiting for the load to
			// finish.
			LoadInstrumentAsync();
		}
	}
}
