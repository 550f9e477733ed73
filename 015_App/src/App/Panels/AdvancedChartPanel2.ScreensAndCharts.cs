/*
 * Routes the chart control's screen and action requests to this panel's dialogs, toolbar buttons
 * and embedded panels, and manages the all-price and time-and-sales side panels with their chart
 * renderers. ShowScreen dispatches on the screen type and reads its arguments from the parameter
 * table; it returns a value only for the types that query or toggle something. ProcessAction and
 * IsAllowedAction answer numeric action codes. EnsureMainChart and EnsureSecondaryChart build each
 * side panel, splitter and renderer on first need and apply any pending XML settings.
 * UpdateChartVisibility calls them on demand, then matches visibility, docking and data loading to
 * the settings. The nested EditedSettings passes edited properties back to whoever opened an
 * options screen.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AccountLookup;
using AccountSelection;
using Alerts;
using Bindings2;
using ChartElements;
using ChartOverlays;
using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Controls2;
using Instruments2;
using OrderEntry2;
using Positions;
using Resources;
using RssManagement;
using Screens;
using TableItems;
using LorbeVik.Cache.Instruments;
using TradingCommands;
using ChartsExecutorTarget = com.TalnoNor.Trading.controls.ChartsExecutorTarget;
using DialogResult = System.Windows.Forms.DialogResult;
using IScreenHost = ChartStyles.ChartPanelContext;
using ChartElement = Charting.ChartIndicatorBase;
// The chart's bar series (what the time-and-sales indicator draws with).
using BarSeries = Charting.ChartSeries2;
// An overlay of the chart (another instrument drawn on it) is its instrument controller.
using IOverlay = Charting.InstrumentChartController;
// The order an inline price edit is opened for.
using InstrumentOrderBase = OrderTypes.PositionBase;
// The chart control itself (the casts call its HasCorrectData, RefreshChart, CancelAction).
using ChartHost = Charting.AdvancedChartControl;

#endregion

namespace App.Panels
{
    using App.Shared;
	using InstrumentCache = App.DataSource.InstrumentCache;
	[ScreenName("AdvancedChartPanel")]
	internal partial class AdvancedChartPanel2 : ApplicationPanelBase, IScreenHost, VisualTradingController, IPanelLinking, IAlertSource<ChartAlert>,
		ICommandHandler<ChartsExecutorTarget>, IChartQuantityHost
	{
		#region Overrides

		/// <summary>
		/// Callers must supply the keys each case reads. Only ShowSettings, TogglePeriodOptions and
		/// SetTradingFlag check for a null table; the other cases index it directly. Cases that end
		/// in break fall through to the final null return, so only the query cases return a value.
		/// </summary>
		public object ShowScreen(global::Charting.ScreenType type, Hashtable parameters)
		{
			switch (type)
			{
				case global::Charting.ScreenType.ShowSettings:
					// Settings open only when the column manager is available. The default page,
					// when given, is stored as a boxed int and cast to the enum.
					if (IsColumnManagerAvailable)
						PanelSettingsScreen.Show(this,
							(parameters != null && parameters["PanelSettingsDefaultPage"] != null)
								? (Screens.DefaultPage)(int)parameters["PanelSettingsDefaultPage"]
								: Screens.DefaultPage.Default);
					break;
				case global::Charting.ScreenType.ShowChangeOptionsForm:
					// All four entries are cast without checks. A missing allowResetToDefault
					// throws when unboxed to bool, even though the value is not used.
					ArrayList properties = (ArrayList)parameters["Properties"];
					IPropertyProvider caller = (IPropertyProvider)parameters["caller"];
					RefreshHandler refreshHandler = (RefreshHandler)parameters["refreshHandler"];
					bool allowResetToDefault = (bool)parameters["allowResetToDefault"];
					// The program's property editor (PropertiesForm, as the alert actions and the
					// Trading Central panel open theirs): OK hands the edited properties to the caller,
					// then the refresh runs (the form's order: owner's callBack, then the applied
					// callback). The editor has no reset-to-default button, so allowResetToDefault
					// selects nothing.
					App.Binding.PropertiesForm.ShowOrActivate(new ControlLayout.ButtonBarInfo(properties, new EditedSettings(properties, caller, refreshHandler), ControlLayout.FormMode.OkCancel), this);
					break;
				case global::Charting.ScreenType.ShowChangeOptionsFormOnly:
					ArrayList propertiesOnly = (ArrayList)parameters["Properties"];
					IPropertyProvider callerOnly = (IPropertyProvider)parameters["caller"];
					bool allowResetToDefaultOnly = (bool)parameters["allowResetToDefault"];
					// Unlike the case above, this waits for the editor's result and passes no
					// refresh handler. It redraws the chart whatever the outcome and returns the
					// editor's result as a boxed bool.
					bool result = App.Binding.PropertiesForm.ShowModal(new ControlLayout.ButtonBarInfo(propertiesOnly, new EditedSettings(propertiesOnly, callerOnly, null), ControlLayout.FormMode.OkCancel));
					chartControl.RequestRedraw();
					return result;
				case global::Charting.ScreenType.GetSubscribedSymbols:
					// An empty pick returns null. Otherwise the first picked instrument is
					// selected in the panel's lookup, but only if the instrument cache knows it.
					// The whole pick list is still returned.
					List<InstrumentDescription> instrumentDescriptions = AdvancedSymbolLookupDropDownForm.SelectInstruments(symbolLookup.DataProvider, this, false, null, false, true, SymbolLookupMode.Default);
					if (instrumentDescriptions.Count == 0)
					{
						return null;
					}
					var instrumentObject = UserSession.Current.GetInstrumentCache().FindInstrument(instrumentDescriptions[0]);
					if (instrumentObject != null)
						symbolLookup.SelectInstrumentInternalAsync(instrumentObject, false);
					return instrumentDescriptions;
				case global::Charting.ScreenType.TogglePeriodOptions:
					// The object-manager button is left checked after the manager opens.
					// ResetObjectManagerToggle clears it.
					objectManagerButton.Checked = true;
					objectManagerButton.Invalidate();
					// The manager type is optional. A null table or a value of another type opens
					// the manager with ObjectManagerType.None.
					if (parameters != null && parameters["objectManagerType"] is ObjectManagerType)
					{
						ChartObjectManagerForm.ShowForPanel(this, (ObjectManagerType)parameters["objectManagerType"]);
					}
					else
					{
						ChartObjectManagerForm.ShowForPanel(this, ObjectManagerType.None);
					}
					return null;
				case global::Charting.ScreenType.SetOptionsVisibility:
					// Fullscreen is left for every request, including an unrecognised panel name,
					// which then does nothing more.
					if (IsFullscreen)
					{
						IsFullscreen = false;
					}
					string panelName = parameters["panelName"] as string;
					switch (panelName)
					{
						case "NAME_TERCERACHART_PANEL":
							CreateCopy();
							break;
						case "NAME_ORDERCOMPOSIT_PANEL":
							showOrder(null, EventArgs.Empty);
							break;
						case "LEVEL2PANEL":
							PanelManager.Instance.OnLevel2PanelRequested(this, EventArgs.Empty);
							break;
						case "NEWTRADESPANEL":
							PanelManager.Instance.OnNewTradesRequested(this, EventArgs.Empty);
							break;
					}
					return null;
				case global::Charting.ScreenType.GetScriptLookup:
					string scriptLookup = null;
					// The picker opens only when a ScriptLookupMode is supplied, with the
					// indicator button shown checked around the call. Without a mode the result is
					// null.
					if (parameters["ScriptLookupMode"] is ScriptLookupMode)
					{
						addIndicatorButton.Checked = true;
						addIndicatorButton.Invalidate();
						scriptLookup = ScriptsLookupScreen.ShowScriptPicker((ScriptLookupMode)parameters["ScriptLookupMode"]);
						addIndicatorButton.Checked = false;
						addIndicatorButton.Invalidate();
					}
					return scriptLookup;
				case global::Charting.ScreenType.AddOverlayFromScript:
					OverlayScreen.EditOverlay(chartControl, (IOverlay)parameters["overlay"]);
					return null;
				case global::Charting.ScreenType.OpenScript:
					ScriptsLookupScreen.OpenScript((string)parameters["fileName"], false);
					return null;
				case global::Charting.ScreenType.ScrollTo:
					// Both entries must be boxed as exactly long and double. Unboxing to a
					// different numeric type throws.
					PropagateTickToCharts((long)parameters["time"], (double)parameters["price"]);
					return null;
				case global::Charting.ScreenType.ToolbarVisibility:
					bool isSet = (bool)parameters["isSet"];
					ToolBarType type1 = (ToolBarType)parameters["toolBarType"];
					// With isSet false each case only reports its state. With isSet true it
					// toggles first and then reports the new state. An unlisted toolbar type
					// returns null.
					switch (type1)
					{
						case ToolBarType.MainToolBar:
							if (isSet) this.ShowToolBar = !this.ShowToolBar;
							return this.ShowToolBar;
						case ToolBarType.RefreshBar:
							if (isSet) IsRefreshEnabled = !IsRefreshEnabled;
							return IsRefreshEnabled;
						case ToolBarType.OrderEntry:
							if (isSet) ShowOrderEntry = !ShowOrderEntry;
							return ShowOrderEntry;
						case ToolBarType.AllPriceAnalysis:
							if (isSet)
							{
								allPriceSettings.IsVisible = !allPriceSettings.IsVisible;
								UpdateChartVisibility();
							}
							// Three flags: the panel is visible; it is visible and has rows
							// loaded; the analysis renderer exists and has an instrument and time
							// frame. The third flag is false before EnsureMainChart has run.
							return new object[] { allPriceSettings.IsVisible, (allPriceSettings.IsVisible && allPricePanel != null && allPricePanel.DataStore.RowCount > 0), (allPriceAnalysis != null && allPriceAnalysis.CheckInstrument() && allPriceAnalysis.CheckTimeFrame()) };
						case ToolBarType.TimeSalesAnalysis:
							if (isSet)
							{
								timeSalesSettings.IsVisible = !timeSalesSettings.IsVisible;
								UpdateChartVisibility();
							}
							// Same three flags, except the third also requires bar-analysis mode,
							// so it is false whenever the indicator mode is chosen.
							return new object[] { timeSalesSettings.IsVisible, (timeSalesSettings.IsVisible && timeSalesPanel?.DataStore != null && timeSalesPanel.DataStore.RowCount > 0), (timeSalesSettings.AnalysisMode == AnalysisDisplayMode.BarAnalysis && timeSalesAnalysis != null && timeSalesAnalysis.CheckInstrument() && timeSalesAnalysis.CheckTimeFrame()) };
					}
					break;
				case global::Charting.ScreenType.ShowNewOverlay:
					// The overlay button is shown checked only for the length of the dialog call.
					// It is reset even when there is no chart control.
					overlayButton.Checked = true;
					overlayButton.Invalidate();
					if (chartControl != null)
					{
						OverlayScreen.ShowNewOverlayDialog(chartControl);
					}
					overlayButton.Checked = false;
					overlayButton.Invalidate();
					return null;
				case global::Charting.ScreenType.OpenPanels:
					if (PanelManager.Instance != null)
					{
						PanelManager.Instance.OpenPanels(this, (object[])parameters["objectArray"]);
					}
					break;
				case global::Charting.ScreenType.ShowChartProperties:
					// One properties form is reused for every request. It is pointed at this chart
					// each time and shown for the panel's form.
					chartPropertiesForm.Chart = chartControl;
					chartPropertiesForm.ShowFor(this.FindForm());
					break;
				case global::Charting.ScreenType.ShowAdvancedMessageBox:
					{
						bool tradingFlag = false;
						var messageResult = AdvancedMessageBox.ShowWithButtonTexts((string)parameters["message"],
							(string)parameters["caption"],
							System.Windows.Forms.MessageBoxButtons.YesNo,
							new List<string> { (string)parameters["yesText"], (string)parameters["noText"] },
							ref tradingFlag,
							AdvancedMessageBoxIcon.Information,
							true,
							false,
							null,
							null);
						// Only a Yes answer runs the supplied action. The entry must be an Action
						// or the cast throws.
						if (messageResult == DialogResult.Yes)
						{
							((Action)parameters["action"]).Invoke();
						}
						break;
					}
				case global::Charting.ScreenType.SetTradingFlag:
					// A boxed bool under tradingFlag sets log scale directly. A missing or
					// non-bool value toggles it instead.
					if (parameters != null && parameters.ContainsKey("tradingFlag") && parameters["tradingFlag"] is bool tradingFlag1)
					{
						this.IsLogScaleEnabled = tradingFlag1;
						return null;
					}

					this.IsLogScaleEnabled = !this.IsLogScaleEnabled;
					break;
				case global::Charting.ScreenType.IsTradingFlag:
					// True only outside single-order and read-only mode, with a builder manager
					// present and the script builder function allowed for the current user.
					return !Utils.SingleOrderMode && !Utils.IsReadOnlyMode && Builder.BuilderManager.Instance != null &&
					       UserSession.Current.IsFunctionAllowed("FUNCTION_SCRIPT_BUILDER");
				case global::Charting.ScreenType.ShowEditOrderHandler:
					var order = parameters["order"] as OrderTypes.ProtectiveOrder;
					var rectArea = parameters["rectArea"] as Rectangle?;
					if (order != null && rectArea != null)
					{
						// The inline editor is created and wired once, then reused. Each request
						// moves and resizes it over rectArea, tags it with the order and rebinds
						// it to the current instrument, settings and account.
						if (editFastOrderBarPanel == null)
						{
							editFastOrderBarPanel = new AdvancedControls.NumericControl();
							editFastOrderBarPanel.TradingNumeric = true;
							editFastOrderBarPanel.ThemeChanged();
							editFastOrderBarPanel.InnerNumeric.KeyDown += OnInlineEditorKey;
							editFastOrderBarPanel.InnerNumeric.LostFocus += OnContentPanelLayout;
						}
						editFastOrderBarPanel.Location = rectArea.Value.Location;
						editFastOrderBarPanel.Size = rectArea.Value.Size;
						editFastOrderBarPanel.InnerNumeric.Tag = order;
						ComboBoxHelper.BindOrderPriceEditor(editFastOrderBarPanel.InnerNumeric, getInstrument(), Core.GetSettings(), GetAccount());

						// When settings count quantity in lots, the stored quantity is shown as
						// is; otherwise it is multiplied by the instrument's lot size. For
						// example, quantity 3 with lot size 100 shows 300.
						var lotSize = global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots ? order.GetQuantity() : order.GetQuantity() * order.GetInstrument().LotSize;
						editFastOrderBarPanel.Value = (decimal)lotSize;

						customToolStripContainer1.ContentPanel.Controls.Add(editFastOrderBarPanel);
						// Brought to the front over the chart before focus moves into the numeric
						// box.
						editFastOrderBarPanel.BringToFront();
						editFastOrderBarPanel.InnerNumeric.Focus();
					}
					break;
				case global::Charting.ScreenType.ShowCancelAllFastOrdersHandler:
					// Only an OrderParameters value reaches TradeViaOe; anything else or a missing
					// entry is ignored.
					var propertyBindings = parameters["orderParameters"] as Instruments2.OrderParameters;
					if (propertyBindings != null)
					{
						TradeViaOe(propertyBindings);
					}
					break;
			}
			return null;
		}

		/// <summary>
		/// The integer is cast to ChartActionType, and codes not listed here do nothing. The two
		/// x-axis zoom cases need the matching analysis renderer, which exists only after
		/// EnsureMainChart or EnsureSecondaryChart has run.
		/// </summary>
		public void ProcessAction(int actionType)
		{
			ChartActionType action = (ChartActionType)actionType;
			switch (action)
			{
				case ChartActionType.ZoomToFitAllData:
					List<IAdvancedChartTimeSeriesDrawings> timeSeriesList = new List<IAdvancedChartTimeSeriesDrawings>();
					timeSeriesList.Add(chartControl.CurrentSeriesRenderer);
					timeSeriesList.Add(chartControl.CurrentSeriesRenderer);
					foreach (IAdvancedChartTimeSeriesDrawings timeSeries in timeSeriesList)
					{
						// The renderer must also be a ChartIndicatorBase or the cast throws. Its
						// range is reset and auto-panning resumed only when it is visible and has
						// an instrument and time frame.
						if (((ChartElement)timeSeries).Visible && timeSeries.CheckInstrument() && timeSeries.CheckTimeFrame())
						{
							timeSeries.SetDeafaultRange(chartControl.MainWindow2, true);
							timeSeries.ResumeAutoPaning();
						}
					}
					break;
				case ChartActionType.ZoomInXAxisOnlyForVolumePanel:
					this.allPriceAnalysis.SetDeafaultRange(chartControl.MainWindow2, true);
					break;
				case ChartActionType.ZoomInXAxisOnlyForImpliedVolumePanel:
					this.timeSalesAnalysis.SetDeafaultRange(chartControl.MainWindow2, true);
					break;
			}
		}

		/// <summary>
		/// Long-press offset shifting is the only action that can be allowed, and it follows the
		/// auto-scroll setting, with an unset value counting as off. Every other action is refused.
		/// </summary>
		public bool IsAllowedAction(int actionType)
		{
			if (actionType == (int)ChartActionType.ShiftOffsetByLongPress)
			{
				return clientSettings.ClickOnPriceScaleAutoScroll.GetValueOrDefault(false);
			}
			return false;
		}

		/// <summary>
		/// Scrolls every other chart panel in the active workspace to the same time and price, but
		/// only when chart syncing is on. Charts directly inside grid panels are reached one level
		/// deep. Any exception ends the walk with no error shown.
		/// </summary>
		private void PropagateTickToCharts(long time, double price)
		{
			try
			{
				if (!Utils.SyncCharts) return;
				foreach (ApplicationPanelBase panel in TalnoNor.Workspaces.WorkspaceManager.Instance.ActiveWorkspace.Panels)
				{
					if (panel is AdvancedChartPanel2 chartPanel && panel != this)
					{
						chartPanel.chartControl.ScrollTo(time, price);
					}
					else if (panel is GridPanel group && panel != this)
					{
						// Only the chart children of a grid panel are scrolled; children of other
						// types are skipped.
						foreach (ApplicationPanelBase child in group.ChildPanels)
						{
							if (child is AdvancedChartPanel2 childChart)
							{
								childChart.chartControl.ScrollTo(time, price);
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Builds the all-price side panel with its splitter, the bar-analysis renderer and the
		/// price-marker renderer. Each is checked separately, so a later call only creates what is
		/// still missing. Each call then hands the current series' cache item to the panel.
		/// </summary>
		private void EnsureMainChart()
		{
			if (chartControl == null) return;

			if (allPricePanel == null)
			{
				allPriceSplitter = new AdvancedSplitter();
				allPriceSplitter.Width = 5;
				allPriceSplitter.MinExtra = 100;
				allPriceSplitter.Visible = false;
				panel1.Controls.Add(allPriceSplitter);

				allPricePanel = new AllPricePanel(Core, allPriceSettings);
				allPricePanel.TopLevel = false;
				allPricePanel.FormBorderStyle = FormBorderStyle.None;
				allPricePanel.IsEmbedded = true;
				allPricePanel.Dock = allPriceSettings.Dock;
				allPricePanel.Width = splitterPosition;
				allPricePanel.PricesSelectionChanged += SetPriceSeries;
				allPricePanel.PricesAccepted += AddPriceMarkers;
				allPricePanel.DataLoadFinished += OnChartRefreshRequested;
				allPricePanel.LoadingStateChanged += OnChartAutoScaleChanged;

				// Pending settings are applied before XmlSettings. Each is cleared after use, so
				// stored settings reach the panel once only.
				if (pendingAllPriceSettings != null)
				{
					allPricePanel.SetXmlSettings(pendingAllPriceSettings);
					pendingAllPriceSettings = null;
				}
				if (allPriceXmlSettings != null)
				{
					allPricePanel.XmlSettings = allPriceXmlSettings;
					allPriceXmlSettings = null;
				}

				panel1.Controls.Add(allPricePanel);
			}

			if (allPriceAnalysis == null)
			{
				allPriceAnalysis = new BarAnalysisElement(chartControl, allPriceSettings.Dock);
				allPriceAnalysis.FollowsChart = true;
				allPriceAnalysis.Priority = 15;
				allPriceAnalysis.Title = Localization2.Translate("panel.AllPrice.Name");
				allPriceAnalysis.Visible = false;
				chartControl.MainWindow2.Renderers.Add(allPriceAnalysis);
				// The renderer's range changes drive the embedded panel's time range, which
				// requires allPricePanel to be built first.
				allPriceAnalysis.SubscribeRangeChanged(allPricePanel.SetTimeRange);
			}

			if (allPriceMarkers == null)
			{
				allPriceMarkers = new PriceMarkersElement(allPriceSettings);
				allPriceMarkers.Visible = allPriceSettings.ShowMarkers;
				chartControl.MainWindow2.Renderers.Add(allPriceMarkers);
			}

			var series = chartControl.CurrentSeries;
			if (series != null && series.GetCashItem() != null)
			{
				allPricePanel.SetCashItem(series.GetCashItem(), allPriceSettings != null ? allPriceSettings.IsVisible : false);
			}
		}

		/// <summary>
		/// Mirrors a side panel's loading state onto the chart. The all-price panel's state takes
		/// precedence whenever that panel exists, and with neither panel the chart shows not
		/// loading.
		/// </summary>
		private void OnChartAutoScaleChanged()
		{
			if (chartControl == null) return;
			chartControl.SetLoading(allPricePanel != null ? allPricePanel.IsLoading : timeSalesPanel != null ? timeSalesPanel.IsLoading : false);
		}

		/// <summary>
		/// Time-and-sales counterpart of EnsureMainChart. It also needs the main window and its
		/// renderer list, and it adds an indicator renderer beside the bar analysis.
		/// </summary>
		private void EnsureSecondaryChart()
		{
			if (chartControl == null || chartControl.MainWindow2 == null || chartControl.MainWindow2.Renderers == null) return;

			if (timeSalesPanel == null)
			{
				timeSalesSplitter = new AdvancedSplitter();
				timeSalesSplitter.Width = 5;
				timeSalesSplitter.MinExtra = 100;
				timeSalesSplitter.Visible = false;
				panel1.Controls.Add(timeSalesSplitter);

				timeSalesPanel = new TimeSalesPanel(Core, false, false, false, true, true);
				timeSalesPanel.TopLevel = false;
				timeSalesPanel.FormBorderStyle = FormBorderStyle.None;
				timeSalesPanel.Dock = timeSalesSettings.Dock;
				timeSalesPanel.IsEmbedded = true;
				timeSalesPanel.SetPanelPadding(new Padding(0));
				timeSalesPanel.Width = splitterPosition;
				timeSalesPanel.IsAutoSelected = false;
				timeSalesPanel.DataLoadFinished += OnChartRefreshRequested;
				timeSalesPanel.LoadingStateChanged += OnChartAutoScaleChanged;

				if (pendingTimeSalesSettings != null)
				{
					timeSalesPanel.SetXmlSettings(pendingTimeSalesSettings);
					pendingTimeSalesSettings = null;
				}
				if (timeSalesXmlSettings != null)
				{
					timeSalesPanel.XmlSettings = timeSalesXmlSettings;
					timeSalesXmlSettings = null;
				}

				panel1.Controls.Add(timeSalesPanel);
			}

			if (timeSalesAnalysis == null)
			{
				timeSalesAnalysis = new BarAnalysisElement(chartControl, timeSalesSettings.Dock);
				timeSalesAnalysis.Visible = false;
				timeSalesAnalysis.Title = Localization2.Translate("chart.timeAndSalesBarAnalysis.Name");
				timeSalesAnalysis.Priority = 20;
				timeSalesAnalysis.VolumeMaxWidth = 1000;
				timeSalesAnalysis.VolumeMaxDefaultWidth = 10000;
				chartControl.MainWindow2.Renderers.Add(timeSalesAnalysis);
				// Bar-analysis range changes request tick data, while the indicator's time-range
				// changes go to RequestDataRange.
				timeSalesAnalysis.SubscribeRangeChanged(RequestDataRangeFromTicks);
			}

			if (timeSalesIndicator == null)
			{
				timeSalesIndicator = new TimeSalesIndicator(timeSalesSettings.IndicatorSettings);
				timeSalesIndicator.Series = (BarSeries)chartControl.CurrentSeries;
				// Inserting at eiy's index minus one places the indicator two positions ahead of
				// eiy. For example, with eiy at 3 it goes in at 2 and eiy moves to 4. eiy must be
				// in the list at index 1 or higher, or the insert throws.
				chartControl.MainWindow2.Renderers.Insert(chartControl.MainWindow2.Renderers.IndexOf(chartControl.eiy) - 1, timeSalesIndicator);
				timeSalesIndicator.SubscribeTimeRangeChanged(RequestDataRange);
			}
		}

		/// <summary>
		/// Shared by both side panels' DataLoadFinished events, so either panel finishing a load
		/// refreshes the chart.
		/// </summary>
		private void OnChartRefreshRequested(object sender, EventArgs e)
		{
			chartControl.ActionProcessor.RequestRefresh();
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			UpdateAccountLookupState();
		}

		protected override void OnResize(EventArgs e)
		{
			// The comparison is strict, so a size equal to the minimum in either dimension hides
			// the chart. The flag is set before the base resize runs.
			ChartVisible = Width > minimumChartSize.Width && Height > minimumChartSize.Height;
			base.OnResize(e);
		}

		/// <summary>
		/// Button states are refreshed on every call, while the layout steps wait until
		/// isLayoutReady is set.
		/// </summary>
		private void UpdateToolBarLayout()
		{
			if (btnAllPrice != null)
			{
				btnAllPrice.Checked = isAllPriceChecked;
				btnAllPrice.Refresh();
			}

			if (btnTimeSales != null && isTimeSalesAvailable)
			{
				btnTimeSales.Refresh();
			}

			if (!isLayoutReady) return;

			if (refreshPanel != null)
			{
				refreshPanel.Visible = IsRefreshEnabled;
				// The container lays the chart beside the drawing tools anew (its side panel changed size).
				customToolStripContainer1?.PerformLayout();
			}
			// The drawing tools' strip lays its buttons out once it is shown (Mono's tool strip layout skips a hidden strip).
			if (chartToolBar != null)
			{
				chartToolBar.PerformLayout();
			}
			pnlToolbar.Visible = ShowToolBar;
			// A shown toolbar gets 25 pixels plus its vertical padding; a hidden one collapses to
			// zero height.
			toolBarContainer.Height = ShowToolBar ? 25 + toolBarContainer.Padding.Top + toolBarContainer.Padding.Bottom : 0;
		}

		private void UpdateChartVisibility()
		{
			// A side panel is built only the first time it is shown. While it is hidden and was
			// never built, its block below is skipped.
			if (allPriceSettings.IsVisible && allPricePanel == null)
			{
				EnsureMainChart();
			}
			if (allPricePanel != null)
			{
				allPricePanel.Visible = allPriceSettings.IsVisible;
				allPriceSplitter.Visible = allPriceSettings.IsVisible;
				allPricePanel.Dock = allPriceSettings.Dock;
				allPriceSplitter.Dock = allPriceSettings.Dock;
				allPriceMarkers.Visible = allPriceSettings.ShowMarkers;
			}

			if (allPriceAnalysis != null && allPricePanel != null)
			{
				var isVisible = allPriceAnalysis.Visible;
				// The bar-analysis renderer shows only in bar-analysis series mode. Its previous
				// visibility tells whether it has just appeared.
				allPriceAnalysis.Visible = allPriceSettings.IsVisible && allPriceSettings.SeriesMode == SeriesDisplayMode.BarAnalysis;
				// With valid data: a hidden panel stops loading. A renderer that has just appeared
				// resets its defaults and loads only for a valid range. A renderer already showing
				// triggers nothing. Any other series mode starts loading on every call.
				if (chartControl.HasCorrectData)
				{
					if (!allPriceSettings.IsVisible)
					{
						allPricePanel.StopLoading();
					}
					else if (allPriceAnalysis.Visible)
					{
						if (allPriceAnalysis.Visible != isVisible)
						{
							allPriceAnalysis.SetDefaultValues();
							if (allPriceAnalysis.Range.IsValid)
							{
								allPricePanel.StartLoading();
							}
						}
					}
					else
					{
						allPricePanel.StartLoading();
					}
				}
			}

			if (timeSalesSettings.IsVisible && timeSalesPanel == null)
			{
				EnsureSecondaryChart();
			}
			if (timeSalesPanel != null)
			{
				UpdateSeparatedSourceMode();
				timeSalesPanel.Visible = timeSalesSettings.IsVisible;
				timeSalesSplitter.Visible = timeSalesSettings.IsVisible;
				timeSalesPanel.Dock = timeSalesSettings.Dock;
				timeSalesSplitter.Dock = timeSalesSettings.Dock;
				// Previous visibility is kept so the renderers reload only on a change from hidden
				// to shown, not on every settings update.
				bool wasAnalysisVisible = timeSalesAnalysis.Visible;
				bool wasIndicatorVisible = timeSalesIndicator.Visible;
				timeSalesIndicator.Visible = timeSalesSettings.IsVisible && timeSalesSettings.AnalysisMode == AnalysisDisplayMode.Indicator;
				timeSalesAnalysis.Visible = timeSalesSettings.IsVisible && timeSalesSettings.AnalysisMode == AnalysisDisplayMode.BarAnalysis;
				if (timeSalesAnalysis.Visible && wasAnalysisVisible != timeSalesAnalysis.Visible && chartControl.HasCorrectData)
				{
					timeSalesAnalysis.SetDefaultValues();
					if (timeSalesAnalysis.Range.IsValid)
					{
						RequestDataRange(timeSalesAnalysis.GetRangeStart(), timeSalesAnalysis.GetRangeEnd());
					}
				}
				if (timeSalesIndicator.Visible && !wasIndicatorVisible && chartControl.HasCorrectData)
				{
					timeSalesIndicator.Reload();
				}
				// Hiding the panel cancels any load in progress.
				if (!timeSalesSettings.IsVisible)
				{
					timeSalesPanel.CancelLoading();
				}
			}
		}

		public void ResetObjectManagerToggle()
		{
			objectManagerButton.Checked = false;
			objectManagerButton.Invalidate();
		}

		/// <summary>
		/// Keeps the time-and-sales button's checked state in step with the reported visibility.
		/// </summary>
		private void OnToolBarCheckedChanged(object sender, bool visible)
		{
			if (btnTimeSales != null)
			{
				btnTimeSales.Checked = visible;
				btnTimeSales.Invalidate();
			}
		}

		#endregion

		#region Public properties

		public override List<ActionInfo> GetActions => advancedChartPanelActions;

		#endregion

		#region Public methods

		/// <summary>
		/// Selects the drawing type after the current one, wrapping to the first. For example, with
		/// four types and the current one last, index 4 wraps to 0. A current type not in the list
		/// gives IndexOf -1, so the first is chosen. An empty list throws.
		/// </summary>
		public void CycleDrawingType()
		{
			List<AdvancedChartDrawingType> drawingClasses = chartControl.AnalysisModeDrawingTypeProvider.GetTypesListWithUpdatedShowModeStatus(chartControl.CurrentInstrument);
			int newIndexOfDrawingClasses = drawingClasses.IndexOf(chartControl.eiy.dhv) + 1;
			if (newIndexOfDrawingClasses >= drawingClasses.Count)
			{
				newIndexOfDrawingClasses = 0;
			}

			chartControl.ActionProcessor.ProcessAdvancedChartAction(ChartAction.GetNumericCode(ChartActionType.CheckOrUnCheckAnalysisModeButton, drawingClasses[newIndexOfDrawingClasses], true), false);
		}

		#endregion

		/// <summary>
		/// The settings the property editor edits for a caller of the chart's options screens: the
		/// properties handed in, and on OK the caller's callBack followed by the refresh, if any.
		/// </summary>
		private sealed class EditedSettings : AppPaths.ISettingsGroup
		{
			private readonly ArrayList properties;
			private readonly Resources.IPropertyProvider caller;
			private readonly RefreshHandler refresh;

			public EditedSettings(ArrayList properties, Resources.IPropertyProvider caller, RefreshHandler refresh)
			{
				this.properties = properties;
				this.caller = caller;
				this.refresh = refresh;
			}

			public ArrayList Properties => properties;

			/// <summary>
			/// The caller's callBack runs before the refresh. Either may be null, and
			/// ShowChangeOptionsFormOnly always passes no refresh.
			/// </summary>
			public void callBack(ArrayList edited)
			{
				caller?.callBack(edited);
				refresh?.Invoke();
			}
		}
	}
}
