// The instrument series the panel names ChartDataCollection is the program's bar store.
using ChartDataCollection = Charting3.ChartHost;
using System;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using ChartTemplates;
using Charting;
using Controls2;
using Connection;
using Parties;
using Resources;
using Mvc;
using Commands;
using ChartElement = Charting.ChartIndicatorBase;
using ChartElements;
// The chart as the scripts' chart host (what the analysis elements are made for).
using ChartHost = Charting.IChartHost;

namespace App.Panels{
    using App.Shared;
    // The chart's model is its settings (ChartSettings), which tell the panel what changed.
    using ChartModel = global::Charting.ChartSettings;
	[ScreenName("AdvancedChartPanel")]
	internal partial class AdvancedChartPanel2:ApplicationPanelBase,IPanelContent,VisualTradingController,IPanelLinking,IModelObserver<ChartModel>,ICommandHandler<ChartsExecutorTarget>,IChartQuantityHost{
		/// <summary>
		/// These overrides relay the panel's lifecycle hooks (teardown, total recalculation, theme,
		/// language, periodic refresh, graphics and item updates) to the child controls the panel
		/// holds, mostly behind null checks so a child that was never built or is already released
		/// is skipped. Teardown unsubscribes the panel's handlers from each child before disposing
		/// it and clearing its field. RecalculateTotal also keeps the IsLoadly flag in step with
		/// the connection state of the first chart series, so the widget and the all-price panel
		/// are told once each time data comes online. UpdateTotal works out the mouse-trading and
		/// order-entry buttons from read-only mode, instrument type, feature flags and account
		/// rules.
		/// </summary>
		public override void destroy(){
			try{
				Instrument=null;
				// Each child below is detached from the panel's handlers before disposal, then its
				// field is set to null so the other hooks in this file, which test these fields,
				// stop reaching a disposed control.
				if(accountLookup!=null){accountLookup.Dispose();accountLookup=null;
				}
				if(symbolLookup!=null){symbolLookup.SymbolChanged-=symbolLookup_SelectedItemsChange;symbolLookup.Dispose();symbolLookup=null;
				}
				if(chartToolBar!=null){chartToolBar.BeginDrag-=OnToolbarBeginDrag;chartToolBar.EndDrag-=OnToolbarEndDrag;chartToolBar.Dispose();chartToolBar=null;
				}
				if(_orderEntry!=null){
					_orderEntry.UpdateOrderParams-=OnOrderEntryRefresh;_orderEntry.AccountSelected-=OnAccountSelected;_orderEntry.SymbolSelected-=OnSymbolSelected;_orderEntry.Dispose();_orderEntry=null;
				}
				if(accountLookup!=null){
					accountLookup.Dispose();accountLookup=null;
				}
				// The removal is given a new delegate over ReloadChartsByFile rather than the one
				// first registered, so it relies on the storage matching handlers by delegate
				// equality, which compares target and method.
				UserSession.Current.GetChartStorage().RemoveFileChangedHandler(new Core2.ChartFileHandler(ReloadChartsByFile));
				_currentTemplate=null;
				if(_allPriceAnalysis!=null){
					((IAnalysisChart)_allPriceAnalysis).RemoveRangeChangedHandler(new Action<double,double>(allPricePanel.SetTimeRange));
					_allPriceAnalysis.Dispose();_allPriceAnalysis=null;
				}
				if(widget!=null){
					widget.RemoveLoadedHandler(new Action(HandleLoaded));
					// For events, removing a freshly created delegate works because C# delegate
					// equality compares target and method, so these lines detach the earlier
					// subscriptions of the same methods.
					widget.LoadHistoryNewFinished-=new Action<ChartDataCollection>(HandleChartEvent);
					widget.LoadHistoryNewFinished-=new Action<ChartDataCollection>(ApplyCashUpdate);
					widget.RemoveRefreshCallback(new RefreshHandler(InvokePopulateCallback));
					widget.Resize-=new EventHandler(OnContentPanelResized);
					// ViewSettings can be null here, so the model observer is only detached when
					// settings exist.
					if(widget.ViewSettings!=null)widget.ViewSettings.ModelItemChanged-=MVCModelItemChanged;
					widget.Release();widget=null;
				}
				if(chartControl!=null){chartControl.DisposeChart();chartControl.Dispose();chartControl=null;
				}
				if(toolboxPanel!=null){toolboxPanel.CheckedChanged-=OnToolBarCheckedChanged;
				}
				// The base teardown runs after the widget and chart control are released but
				// before the all-price panel, which keeps the all-price panel alive for the
				// delegate built above.
				base.destroy();
				if(allPricePanel!=null){
					allPricePanel.PricesSelectionChanged-=SetPriceSeries;allPricePanel.PricesAccepted-=AddPriceMarkers;allPricePanel.DataLoadFinished-=OnChartRefreshRequested;allPricePanel.LoadingStateChanged-=OnChartAutoScaleChanged;
					allPricePanel.destroy();allPricePanel.Dispose();allPricePanel=null;
				}
			}catch(Exception ex){Utils.LogException(ex);
			}
			// Unlike the block above, these steps have no catch, so a failure here propagates to
			// the caller and skips the menu clearing at the end.
			if(timeSalesPanel!=null){timeSalesPanel.DataLoadFinished-=OnChartRefreshRequested;timeSalesPanel.LoadingStateChanged-=OnChartAutoScaleChanged;
				timeSalesPanel.destroy();timeSalesPanel.Dispose();timeSalesPanel=null;
			}
			if(timeSalesIndicator!=null){
				timeSalesIndicator.RemoveRangeSelectedHandler(new Action<DateTime,DateTime>(RequestDataRange));
				timeSalesIndicator.Dispose();timeSalesIndicator=null;
			}
			if(_timeSalesAnalysis!=null){
				((IAnalysisChart)_timeSalesAnalysis).RemoveRangeChangedHandler(new Action<double,double>(RequestDataRangeFromTicks));
				_timeSalesAnalysis.Dispose();_timeSalesAnalysis=null;
			}
			ChartTemplateMenu.ClearMenu();
		}
		/// <summary>
		/// ToString returns a fixed resource key, while PanelHeader translates its key on every
		/// read so it follows language changes.
		/// </summary>
		public override string ToString(){return"NAME_TERCERACHART_PANEL";
		}
		public override string PanelHeader{get{return Localization2.Translate("panel.advancedChart");}
		}
		public override void RecalculateTotal(){base.RecalculateTotal();
			if(widget!=null){widget.RequestRedraw();
			}
			if(allPricePanel!=null){allPricePanel.RecalculateTotal();}
			if(timeSalesPanel!=null){timeSalesPanel.RecalculateTotal();
			}
			_orderEntry?.Recalculate();
			// IsLoadly acts as a latch on series 0 only: when its state leaves None the widget and
			// all-price panel are notified once, and the check below re-arms the latch when the
			// state returns to None. Example: None, then a live state, then None, then live again
			// gives two notifications; with no series at all the flag stays as it is.
			if(!IsLoadly && _dataContext!=null && _dataContext.GetChartData().Series.Count>0 && _dataContext.GetChartData().Series[0].GetState()!=ConnectionState.None){
				IsLoadly=true;
				if(widget!=null){widget.NotifyLoaded();
				}
				if(allPricePanel!=null){allPricePanel.OnDataLoaded();}
			}
			if(IsLoadly && _dataContext!=null && _dataContext.GetChartData().Series.Count>0 && _dataContext.GetChartData().Series[0].GetState()==ConnectionState.None){IsLoadly=false;
			}
		}
		public override void ThemeChanged(){base.ThemeChanged();
			if(symbolLookup!=null){symbolLookup.LoadThemeResources();
			}
			if(allPricePanel!=null){allPricePanel.ThemeChanged();}
			if(timeSalesPanel!=null){timeSalesPanel.ThemeChanged();
			}
			if(widget!=null){((ChartHost)widget).ThemeChanged();}
			if(_orderEntry!=null){_orderEntry.ThemeChanged();}
			if(chartToolBar!=null){chartToolBar.ThemeChanged();}
			if(accountLookup!=null){accountLookup.ThemeChanged();}
			// The theme is read once and each button below follows one pattern: a fresh ToolBar
			// style map, the default icon in the check-state slots with the hovered icon in the
			// second slot, the icon named with _checked in every unchecked-state slot, then
			// optionally a regular and hover pair for the overflow menu item.
			Theme theme=AppContext2.Instance.ThemeColors;
			if(overlayButton!=null){
				Bitmap mc_active_exclude=theme.GetBitmap("h_chart.16x16_icon_overlay.png",false);Bitmap mc_checked_exclude=theme.GetBitmap("h_chart.16x16_icon_overlay_checked.png",false);Bitmap mc_on=theme.GetBitmap("h_chart.16x16_icon_overlay_hovered.png",false);
				AdvancedControls.ButtonStyleMap toolBtnCPStyle=AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				toolBtnCPStyle.SetCheckStatusImages(mc_active_exclude,mc_on,mc_active_exclude,mc_active_exclude);toolBtnCPStyle.SetUncheckedStatusImages(mc_checked_exclude,mc_checked_exclude,mc_checked_exclude,mc_checked_exclude);
				overlayButton.ApplyStyles(toolBtnCPStyle);overlayButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.add_overlay_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.add_overlay_hover.png",false));
			}
			if(addIndicatorButton!=null){
				Bitmap mc_active_stu=theme.GetBitmap("h_chart.16x16_icon_indicators.png",false);Bitmap mc_checked_stu=theme.GetBitmap("h_chart.16x16_icon_indicators_checked.png",false);Bitmap mc_on_stu=theme.GetBitmap("h_chart.16x16_icon_indicators_hovered.png",false);
				AdvancedControls.ButtonStyleMap newBtnCPStyle=AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				newBtnCPStyle.SetCheckStatusImages(mc_active_stu,mc_on_stu,mc_active_stu,mc_active_stu);newBtnCPStyle.SetUncheckedStatusImages(mc_checked_stu,mc_checked_stu,mc_checked_stu,mc_checked_stu);
				addIndicatorButton.ApplyStyles(newBtnCPStyle);addIndicatorButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.add_indicator_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.add_indicator_hover.png",false));
			}
			if(objectManagerButton!=null){
				Bitmap mc_active_stu=theme.GetBitmap("h_chart.16x16_icon_objectManager.png",false);Bitmap mc_checked_stu=theme.GetBitmap("h_chart.16x16_icon_objectManager_checked.png",false);Bitmap mc_on_stu=theme.GetBitmap("h_chart.16x16_icon_objectManager_hovered.png",false);
				AdvancedControls.ButtonStyleMap objectManagerStyle=AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				objectManagerStyle.SetCheckStatusImages(mc_active_stu,mc_on_stu,mc_active_stu,mc_active_stu);objectManagerStyle.SetUncheckedStatusImages(mc_checked_stu,mc_checked_stu,mc_checked_stu,mc_checked_stu);
				objectManagerButton.ApplyStyles(objectManagerStyle);
				objectManagerButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.object_manager_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.object_manager_hover.png",false));
			}
			if(toolsButton!=null){
				Bitmap mc_active_stu=theme.GetBitmap("h_chart.16x16_icon_drawings.png",false);Bitmap mc_checked_stu=theme.GetBitmap("h_chart.16x16_icon_drawings_checked.png",false);Bitmap mc_on_stu=theme.GetBitmap("h_chart.16x16_icon_drawings_hovered.png",false);
				AdvancedControls.ButtonStyleMap drawingStyle=AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				drawingStyle.SetCheckStatusImages(mc_active_stu,mc_on_stu,mc_active_stu,mc_active_stu);drawingStyle.SetUncheckedStatusImages(mc_checked_stu,mc_checked_stu,mc_checked_stu,mc_checked_stu);
				toolsButton.ApplyStyles(drawingStyle);toolsButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.show_hide_drawing_toolbar_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.show_hide_drawing_toolbar_hover.png",false));
			}
			if(analyseToolsButton!=null){
				Bitmap mc_active_stu=theme.GetBitmap("h_chart.16x16_icon_analytics.png",false);Bitmap mc_checked_stu=theme.GetBitmap("h_chart.16x16_icon_analytics_checked.png",false);Bitmap mc_on_stu=theme.GetBitmap("h_chart.16x16_icon_analytics_hovered.png",false);
				AdvancedControls.ButtonStyleMap analyticsStyle=AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				analyticsStyle.SetCheckStatusImages(mc_active_stu,mc_on_stu,mc_active_stu,mc_active_stu);analyticsStyle.SetUncheckedStatusImages(mc_checked_stu,mc_checked_stu,mc_checked_stu,mc_checked_stu);
				// The analytics and template-list buttons get only the style map, with no overflow
				// menu images.
				analyseToolsButton.ApplyStyles(analyticsStyle);
			}
			if(templateListButton!=null){
				Bitmap mc_active_stu=theme.GetBitmap("h_chart.templateList.png",false);Bitmap mc_checked_stu=theme.GetBitmap("h_chart.templateList_checked.png",false);Bitmap mc_on_stu=theme.GetBitmap("h_chart.templateList_hovered.png",false);
				AdvancedControls.ButtonStyleMap templateStyle=AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				templateStyle.SetCheckStatusImages(mc_active_stu,mc_on_stu,mc_active_stu,mc_active_stu);templateStyle.SetUncheckedStatusImages(mc_checked_stu,mc_checked_stu,mc_checked_stu,mc_checked_stu);
				templateListButton.ApplyStyles(templateStyle);
			}
			if(mouseTradeButton!=null){
				// Mouse trading is the one button that also loads disabled variants, placed in the
				// fourth slot of both the checked and unchecked sets.
				Bitmap mc_active=theme.GetBitmap("p_visual_trading.mouse_trading_button_default.png",false);Bitmap mc_on=theme.GetBitmap("p_visual_trading.mouse_trading_button_hover.png",false);Bitmap mc_checked=theme.GetBitmap("p_visual_trading.mouse_trading_button_checked.png",false);Bitmap mc_active_exclude=theme.GetBitmap("p_visual_trading.mouse_trading_button_disabled.png",false);Bitmap mc_checked_exclude=theme.GetBitmap("p_visual_trading.mouse_trading_button_checked_disabled.png",false);
				AdvancedControls.ButtonStyleMap TradingOnBtnCPStyle=AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				TradingOnBtnCPStyle.SetCheckStatusImages(mc_active,mc_on,mc_active,mc_active_exclude);TradingOnBtnCPStyle.SetUncheckedStatusImages(mc_checked,mc_checked,mc_checked,mc_checked_exclude);
				mouseTradeButton.ApplyStyles(TradingOnBtnCPStyle);mouseTradeButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_hover.png",false));
			}
			if(oeButton!=null){
				Bitmap mc_active=theme.GetBitmap("p_visual_trading.chart_trading_button_default.png",false);Bitmap mc_on=theme.GetBitmap("p_visual_trading.chart_trading_button_hover.png",false);Bitmap mc_checked=theme.GetBitmap("p_visual_trading.chart_trading_button_checked.png",false);
				AdvancedControls.ButtonStyleMap orderEntryStyle=AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				// The order-entry button has no separate disabled image, so its default and
				// checked icons fill all four slots of their sets.
				orderEntryStyle.SetCheckStatusImages(mc_active,mc_on,mc_active,mc_active);orderEntryStyle.SetUncheckedStatusImages(mc_checked,mc_checked,mc_checked,mc_checked);
				oeButton.ApplyStyles(orderEntryStyle);oeButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_hover.png",false));
			}
			// The time-and-sales date selector keeps its own brushes and pens, so each colour is
			// copied in from the theme; both selection pens take the same colour.
			if(_timeSalesAnalysis!=null){_timeSalesAnalysis.DateSelectBarStyle.SelectionBrush.Color=AppContext2.Instance.ThemeColors.Colors.Chart_TimeSalesBarSelectorSelectionColor;
				_timeSalesAnalysis.DateSelectBarStyle.HoverBrush.Color=AppContext2.Instance.ThemeColors.Colors.Chart_TimeSalesBarSelectorHoverColor;
				_timeSalesAnalysis.DateSelectBarStyle.SmallSelectionBrush.Color=AppContext2.Instance.ThemeColors.Colors.Chart_TimeSalesBarSmallSizeSelectorSelectionColor;
				_timeSalesAnalysis.DateSelectBarStyle.SmallHoverBrush.Color=AppContext2.Instance.ThemeColors.Colors.Chart_TimeSalesBarSmallSizeSelectorHoverColor;
				_timeSalesAnalysis.DateSelectBarStyle.SelectionPen.Color=AppContext2.Instance.ThemeColors.Colors.Chart_TimeSalesBarSelectionPenColor;
				_timeSalesAnalysis.DateSelectBarStyle.SmallSelectionPen.Color=AppContext2.Instance.ThemeColors.Colors.Chart_TimeSalesBarSelectionPenColor;
				_timeSalesAnalysis.DateSelectBar.ForeColor=AppContext2.Instance.ThemeColors.Colors.Chart_TimeSalesDateRangeColor;
			}
			if(_allPriceAnalysis!=null){_allPriceAnalysis.DateSelectBar.ForeColor=AppContext2.Instance.ThemeColors.Colors.Chart_AllPriceDateRangeColor;
			}
			if(toolboxPanel!=null){toolboxPanel.ThemeChanged();
			}
			if(_instrumentInfoCP!=null) _instrumentInfoCP.ThemeChanged();
			accountLookup?.ThemeChanged();
			_diagramStrip?.ThemeChanged();
			_techIndicatorsStrip?.ThemeChanged();
		}
		public override void Localize(){
			base.Localize();
			if(_orderEntry!=null){_orderEntry.Localize();
			}
			if(allPricePanel!=null){allPricePanel.Localize();}
			// The analysis captions are plain properties, so they are reassigned from their
			// resource keys on every language change.
			if(_allPriceAnalysis!=null){((IAnalysisChart)_allPriceAnalysis).Caption=Localization2.Translate("panel.AllPrice.Name");
			}
			if(timeSalesPanel!=null){timeSalesPanel.Localize();
			}
			if(_timeSalesAnalysis!=null){((IAnalysisChart)_timeSalesAnalysis).Caption=Localization2.Translate("chart.timeAndSalesBarAnalysis.Name");
			}
			if(overlayButton!=null){overlayButton.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.OverlayTooltip");}
			if(chartToolBar!=null){chartToolBar.Localize();}
			if(toolboxPanel!=null){toolboxPanel.Localize();}
			// The first two items of the date selector keep their resource key in Tag, so their
			// text can be translated again on each language change; the code expects at least two
			// items.
			if(lastDateSelector!=null){lastDateSelector.DropDownItems[0].Text=Localization2.Translate(lastDateSelector.DropDownItems[0].Tag as string);
				lastDateSelector.DropDownItems[1].Text=Localization2.Translate(lastDateSelector.DropDownItems[1].Tag as string);lastDateSelector.Tooltip=Localization2.Translate("chart.timeframeselector.rangeDateButton.ToolTip");
			}
			if(toolsButton!=null){toolsButton.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.drawingButton.ToolTip");
				toolsButton.ToolStripItemText=Localization2.Translate("chart.autoHideToolStripItem.drawingTool");}
			if(analyseToolsButton!=null){analyseToolsButton.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.AnalyseToolsButton.ToolTip");analyseToolsButton.ToolStripItemText=Localization2.Translate("chart.autoHideToolStripItem.analyseTools");
			}
			if(mouseTradeButton!=null){mouseTradeButton.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.mouseTradeButton.ToolTip");
			}
			if(oeButton!=null){oeButton.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.oeButton.ToolTip");
			}
			if(addIndicatorButton!=null){addIndicatorButton.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.addIndicator.ButtonToolTip");
			}
			if(objectManagerButton!=null){objectManagerButton.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.objectManager.ButtonToolTip");
			}
			if(templateListButton!=null){templateListButton.Tooltip=Localization2.Translate("chart.TemplateList.TemplateButton.Tooltip");}
			if(symbolLookup!=null){symbolLookup.Localize();
			}
			if(accountLookup!=null){TooltipTypes.ToolTipR.Instance().SetToolTip(accountLookup,Localization2.Translate("chart.ChartPanel.accountLookup.ToolTip"),false,false);
			}
			if(accountLookup!=null){accountLookup.Localize();}
			// Drawing-style keys are built as chart.tool plus the lowercased item value, so an
			// item whose value prints as Line is looked up under chart.tool.line.
			if(drawingStyleCombobox!=null){foreach(Utils.ComboItem t in drawingStyleCombobox.Items){t.Text=Localization2.Translate("chart.tool."+t.value.ToString().ToLower());
				}TooltipTypes.ToolTipR.Instance().SetToolTip(drawingStyleCombobox,Localization2.Translate("chart.StyleButton.ToolTip"),false,false);drawingStyleCombobox.ToolStripItemText=Localization2.Translate("chart.autoHideToolStripItem.drawingStyle");}
			// Here the item value's own string is the resource key, with no prefix or case change.
			if(styleTypeCombobox!=null){foreach(Utils.ComboItem t in styleTypeCombobox.Items){t.Text=Localization2.Translate(t.value.ToString());
				}TooltipTypes.ToolTipR.Instance().SetToolTip(styleTypeCombobox,Localization2.Translate("chart.timeframeselector.rangeButton.ToolTip"),false,false);styleTypeCombobox.ToolStripItemText=Localization2.Translate("chart.autoHideToolStripItem.dataPeriod");
			}
			if(widget!=null)((ChartHost)widget).Localize();
			if(_instrumentInfoCP!=null){_instrumentInfoCP.Localize();}
			accountLookup?.Localize();
		}
		public override void UpdateTotal(){base.UpdateTotal();
			_orderEntry?.Tick();
			if(allPricePanel!=null){allPricePanel.UpdateTotal();}
			if(timeSalesPanel!=null){timeSalesPanel.UpdateTotal();
			}
			var instrument=Instrument;
			// Trading starts enabled unless the app is read-only or the instrument is an option; a
			// null instrument does not block it.
			bool enable=!Utils.IsReadOnlyMode && (instrument==null || instrument.InstrType!=InstrumentTypeEnum.OPTIONS);
			// Mouse trading is shown whenever the PROTECTIVE_ORDERS feature is not hidden, while
			// the order-entry button also needs _orderEntryAllowed.
			bool trading_activity=!_dataContext.FeatureFlags.IsHidden("PROTECTIVE_ORDERS");
			bool is_trading_activity=_orderEntryAllowed && !_dataContext.FeatureFlags.IsHidden("PROTECTIVE_ORDERS");
			if(widget!=null && widget.ViewSettings.Account!=null){
				// With an account selected, trading also needs the FUNCTION_TRADING rule and an
				// enabled trading status; an account with no data cache counts as not allowed
				// through the null fallback.
				enable&=(widget.ViewSettings.Account.FDataCache?.Rules.IsAllowed("FUNCTION_TRADING",widget.ViewSettings.Account)??false) && UserSession.Current.TradingStatus.IsEnabled();
			}
			// The button is only touched when its enabled or visible state differs from the
			// computed one, so RefreshCursorState runs on changes and not on every periodic tick.
			if(mouseTradeButton!=null && (mouseTradeButton.Enabled!=enable || mouseTradeButton.Visible!=trading_activity)){mouseTradeButton.Enabled=!Utils.IsReadOnlyMode && enable;mouseTradeButton.Visible=trading_activity;
				RefreshCursorState();}
			// Order-entry visibility is likewise applied only on change, followed by
			// UpdateOrderEntryVisibility to bring the order-entry area in line with the button.
			if(oeButton!=null && oeButton.Visible!=is_trading_activity){oeButton.Visible=is_trading_activity;
				UpdateOrderEntryVisibility();}
		}
		public override void UpdateGraphics(){base.UpdateGraphics();
			_orderEntry?.UpdateGraphics();}
		/// <summary>
		/// Item updates are passed on to the all-price and time-and-sales panels after the base
		/// update, each only when that panel exists.
		/// </summary>
		public override void UpdateItems(){base.UpdateItems();
			if(allPricePanel!=null){allPricePanel.UpdateItems();}if(timeSalesPanel!=null){timeSalesPanel.UpdateItems();}}
	}
}
