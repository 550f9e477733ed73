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
		/// Tear-down for the panel. Every step null-checks its field and sets it to null
		/// afterwards, so a second call does no more work. Handlers are detached before each
		/// Dispose so the released parts no longer call back into this panel.
		/// </summary>
		public override void destroy(){
			try{
				Instrument=null;
				if(_accountSelector!=null){_accountSelector.Dispose();_accountSelector=null;
				}
				if(_instrLookup!=null){_instrLookup.SymbolChanged-=symbolLookup_SelectedItemsChange;_instrLookup.Dispose();_instrLookup=null;
				}
				if(_toolsToolStrip!=null){_toolsToolStrip.BeginDrag-=OnToolbarBeginDrag;_toolsToolStrip.EndDrag-=OnToolbarEndDrag;_toolsToolStrip.Dispose();_toolsToolStrip=null;
				}
				if(_orderEntryPanel!=null){
					_orderEntryPanel.UpdateOrderParams-=OnOrderEntryRefresh;_orderEntryPanel.AccountSelected-=OnAccountSelected;_orderEntryPanel.SymbolSelected-=OnSymbolSelected;_orderEntryPanel.Dispose();_orderEntryPanel=null;
				}
				if(_accountSelector!=null){
					((System.ComponentModel.Component)_accountSelector).Dispose();_accountSelector=null;
				}
				Core2.AppContext.AppSession().AccountData.GetChartStorage().RemoveFileChangedHandler(new Core2.ChartFileHandler(ReloadChartsByFile));
				_currentTemplate=null;
				// This has to run before the _priceChart block further down. It unhooks
				// _priceChart.ApplyRange, and _priceChart is still set at this point.
				if(_allPriceAnalysis!=null){
					((IAnalysisChart)_allPriceAnalysis).RemoveRangeChangedHandler(new Action<double,double>(_priceChart.SetTimeRange));
					((ChartElement)_allPriceAnalysis).Dispose();_allPriceAnalysis=null;
				}
				if(widget!=null){
					widget.RemoveLoadedHandler(new Action(HandleLoaded));
					widget.RemoveChartEventHandler(new Action<ChartDataCollection>(HandleChartEvent));
					widget.RemoveChartEventHandler(new Action<ChartDataCollection>(ApplyCashUpdate));
					widget.RemoveRefreshHandler(new RefreshHandler(InvokePopulateCallback));
					widget.RemoveResizeHandler(new EventHandler(OnContentPanelResized));
					if(widget.ViewSettings!=null)widget.ViewSettings.ModelItemChanged-=MVCModelItemChanged;
					widget.Release();widget=null;
				}
				if(chartControl!=null){chartControl.DisposeChart();chartControl.Dispose();chartControl=null;
				}
				if(_toolBar!=null){_toolBar.CheckedChanged-=OnToolBarCheckedChanged;
				}
				// The base tear-down runs here, after the chart host and toolbar are released but
				// before the price chart is. Moving it changes which parts still exist while the
				// base class cleans up.
				base.destroy();
				if(_priceChart!=null){
					_priceChart.PricesSelectionChanged-=SetPriceSeries;_priceChart.PricesAccepted-=AddPriceMarkers;_priceChart.DataLoadFinished-=OnChartRefreshRequested;_priceChart.LoadingStateChanged-=OnChartAutoScaleChanged;
					_priceChart.destroy();_priceChart.Dispose();_priceChart=null;
				}
			}catch(Exception ex){Utils.HandleException(ex);
			}
			if(panelBidAskInfo!=null){panelBidAskInfo.DataLoadFinished-=OnChartRefreshRequested;panelBidAskInfo.LoadingStateChanged-=OnChartAutoScaleChanged;
				panelBidAskInfo.destroy();panelBidAskInfo.Dispose();panelBidAskInfo=null;
			}
			if(_dateRangeBar!=null){
				_dateRangeBar.RemoveRangeSelectedHandler(new Action<DateTime,DateTime>(RequestDataRange));
				((ChartElement)_dateRangeBar).Dispose();_dateRangeBar=null;
			}
			if(_timeSalesAnalysis!=null){
				((IAnalysisChart)_timeSalesAnalysis).RemoveRangeChangedHandler(new Action<double,double>(RequestDataRangeFromTicks));
				((ChartElement)_timeSalesAnalysis).Dispose();_timeSalesAnalysis=null;
			}
			ChartTemplateMenu.ClearMenu();
		}
		/// <summary>
		/// A fixed name key is returned, not the localized header. The localized header is given by
		/// PanelHeader.
		/// </summary>
		public override string ToString(){return"NAME_TERCERACHART_PANEL";
		}
		public override string PanelHeader{get{return Localization2.Translate("panel.advancedChart");}
		}
		/// <summary>
		/// Besides recalculating every sub-part, this is where the one-time loaded notification is
		/// decided. It is based on the state of the first data series.
		/// </summary>
		public override void RecalculateTotal(){base.RecalculateTotal();
			if(widget!=null){widget.Recalculate();
			}
			if(_priceChart!=null){_priceChart.RecalculateTotal();}
			if(panelBidAskInfo!=null){panelBidAskInfo.RecalculateTotal();
			}
			_orderEntryPanel?.Recalculate();
			// IsLoadly latches the first time series 0 leaves ConnectionState.None, so
			// NotifyLoaded and OnDataLoaded fire once per load, not on every recalculation. Only
			// the first series is checked. With no series, the flag keeps its value.
			if(!IsLoadly && _dataContext!=null && _dataContext.GetChartData().Series.Count>0 && _dataContext.GetChartData().Series[0].GetState()!=ConnectionState.None){
				IsLoadly=true;
				if(widget!=null){widget.NotifyLoaded();
				}
				if(_priceChart!=null){_priceChart.OnDataLoaded();}
			}
			// Clearing the latch when series 0 drops back to None lets the next reconnect fire the
			// loaded notifications again.
			if(IsLoadly && _dataContext!=null && _dataContext.GetChartData().Series.Count>0 && _dataContext.GetChartData().Series[0].GetState()==ConnectionState.None){IsLoadly=false;
			}
		}
		/// <summary>
		/// Sub-parts restyle themselves first. The toolbar buttons then get new bitmaps from the
		/// current theme, so images from the previous theme are replaced on every switch.
		/// </summary>
		public override void ThemeChanged(){base.ThemeChanged();
			if(_instrLookup!=null){_instrLookup.ApplyTheme();
			}
			if(_priceChart!=null){_priceChart.ThemeChanged();}
			if(panelBidAskInfo!=null){panelBidAskInfo.ThemeChanged();
			}
			if(widget!=null){((ChartHost)widget).ThemeChanged();}
			if(_orderEntryPanel!=null){_orderEntryPanel.ThemeChanged();}
			if(_toolsToolStrip!=null){_toolsToolStrip.ThemeChanged();}
			if(_accountSelector!=null){_accountSelector.ThemeChanged();}
			Theme theme=Core2.AppContext2.Current2().ThemeColors;
			if(toolBtnCP!=null){
				Bitmap mc_active_exclude=theme.GetBitmap("h_chart.16x16_icon_overlay.png",false);Bitmap mc_checked_exclude=theme.GetBitmap("h_chart.16x16_icon_overlay_checked.png",false);Bitmap mc_on=theme.GetBitmap("h_chart.16x16_icon_overlay_hovered.png",false);
				ButtonStyle2 toolBtnCPStyle=ButtonStyle2.Create(AdvancedButtonStyle.ToolBar);
				toolBtnCPStyle.SetCheckStatusImages(mc_active_exclude,mc_on,mc_active_exclude,mc_active_exclude);toolBtnCPStyle.SetUncheckedStatusImages(mc_checked_exclude,mc_checked_exclude,mc_checked_exclude,mc_checked_exclude);
				toolBtnCP.ApplyStyles(toolBtnCPStyle);toolBtnCP.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.add_overlay_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.add_overlay_hover.png",false));
			}
			if(newBtnCP!=null){
				Bitmap mc_active_stu=theme.GetBitmap("h_chart.16x16_icon_indicators.png",false);Bitmap mc_checked_stu=theme.GetBitmap("h_chart.16x16_icon_indicators_checked.png",false);Bitmap mc_on_stu=theme.GetBitmap("h_chart.16x16_icon_indicators_hovered.png",false);
				ButtonStyle2 newBtnCPStyle=ButtonStyle2.Create(AdvancedButtonStyle.ToolBar);
				newBtnCPStyle.SetCheckStatusImages(mc_active_stu,mc_on_stu,mc_active_stu,mc_active_stu);newBtnCPStyle.SetUncheckedStatusImages(mc_checked_stu,mc_checked_stu,mc_checked_stu,mc_checked_stu);
				newBtnCP.ApplyStyles(newBtnCPStyle);newBtnCP.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.add_indicator_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.add_indicator_hover.png",false));
			}
			if(_objectManagerBtn!=null){
				Bitmap mc_active_stu=theme.GetBitmap("h_chart.16x16_icon_objectManager.png",false);Bitmap mc_checked_stu=theme.GetBitmap("h_chart.16x16_icon_objectManager_checked.png",false);Bitmap mc_on_stu=theme.GetBitmap("h_chart.16x16_icon_objectManager_hovered.png",false);
				ButtonStyle2 objectManagerStyle=ButtonStyle2.Create(AdvancedButtonStyle.ToolBar);
				objectManagerStyle.SetCheckStatusImages(mc_active_stu,mc_on_stu,mc_active_stu,mc_active_stu);objectManagerStyle.SetUncheckedStatusImages(mc_checked_stu,mc_checked_stu,mc_checked_stu,mc_checked_stu);
				_objectManagerBtn.ApplyStyles(objectManagerStyle);
				_objectManagerBtn.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.object_manager_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.object_manager_hover.png",false));
			}
			if(_drawingBtn!=null){
				Bitmap mc_active_stu=theme.GetBitmap("h_chart.16x16_icon_drawings.png",false);Bitmap mc_checked_stu=theme.GetBitmap("h_chart.16x16_icon_drawings_checked.png",false);Bitmap mc_on_stu=theme.GetBitmap("h_chart.16x16_icon_drawings_hovered.png",false);
				ButtonStyle2 drawingStyle=ButtonStyle2.Create(AdvancedButtonStyle.ToolBar);
				drawingStyle.SetCheckStatusImages(mc_active_stu,mc_on_stu,mc_active_stu,mc_active_stu);drawingStyle.SetUncheckedStatusImages(mc_checked_stu,mc_checked_stu,mc_checked_stu,mc_checked_stu);
				_drawingBtn.ApplyStyles(drawingStyle);_drawingBtn.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.show_hide_drawing_toolbar_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.show_hide_drawing_toolbar_hover.png",false));
			}
			if(_analyticsBtn!=null){
				Bitmap mc_active_stu=theme.GetBitmap("h_chart.16x16_icon_analytics.png",false);Bitmap mc_checked_stu=theme.GetBitmap("h_chart.16x16_icon_analytics_checked.png",false);Bitmap mc_on_stu=theme.GetBitmap("h_chart.16x16_icon_analytics_hovered.png",false);
				ButtonStyle2 analyticsStyle=ButtonStyle2.Create(AdvancedButtonStyle.ToolBar);
				analyticsStyle.SetCheckStatusImages(mc_active_stu,mc_on_stu,mc_active_stu,mc_active_stu);analyticsStyle.SetUncheckedStatusImages(mc_checked_stu,mc_checked_stu,mc_checked_stu,mc_checked_stu);
				_analyticsBtn.ApplyStyles(analyticsStyle);
			}
			if(_templateBtn!=null){
				Bitmap mc_active_stu=theme.GetBitmap("h_chart.templateList.png",false);Bitmap mc_checked_stu=theme.GetBitmap("h_chart.templateList_checked.png",false);Bitmap mc_on_stu=theme.GetBitmap("h_chart.templateList_hovered.png",false);
				ButtonStyle2 templateStyle=ButtonStyle2.Create(AdvancedButtonStyle.ToolBar);
				templateStyle.SetCheckStatusImages(mc_active_stu,mc_on_stu,mc_active_stu,mc_active_stu);templateStyle.SetUncheckedStatusImages(mc_checked_stu,mc_checked_stu,mc_checked_stu,mc_checked_stu);
				_templateBtn.ApplyStyles(templateStyle);
			}
			// Only the mouse-trading button gets separate disabled images in the last slot,
			// because it is the one that UpdateTotal enables and disables.
			if(TradingOnBtnCP!=null){
				Bitmap mc_active=theme.GetBitmap("p_visual_trading.mouse_trading_button_default.png",false);Bitmap mc_on=theme.GetBitmap("p_visual_trading.mouse_trading_button_hover.png",false);Bitmap mc_checked=theme.GetBitmap("p_visual_trading.mouse_trading_button_checked.png",false);Bitmap mc_active_exclude=theme.GetBitmap("p_visual_trading.mouse_trading_button_disabled.png",false);Bitmap mc_checked_exclude=theme.GetBitmap("p_visual_trading.mouse_trading_button_checked_disabled.png",false);
				ButtonStyle2 TradingOnBtnCPStyle=ButtonStyle2.Create(AdvancedButtonStyle.ToolBar);
				TradingOnBtnCPStyle.SetCheckStatusImages(mc_active,mc_on,mc_active,mc_active_exclude);TradingOnBtnCPStyle.SetUncheckedStatusImages(mc_checked,mc_checked,mc_checked,mc_checked_exclude);
				TradingOnBtnCP.ApplyStyles(TradingOnBtnCPStyle);TradingOnBtnCP.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_hover.png",false));
			}
			if(_orderEntryBtn!=null){
				Bitmap mc_active=theme.GetBitmap("p_visual_trading.chart_trading_button_default.png",false);Bitmap mc_on=theme.GetBitmap("p_visual_trading.chart_trading_button_hover.png",false);Bitmap mc_checked=theme.GetBitmap("p_visual_trading.chart_trading_button_checked.png",false);
				ButtonStyle2 orderEntryStyle=ButtonStyle2.Create(AdvancedButtonStyle.ToolBar);
				orderEntryStyle.SetCheckStatusImages(mc_active,mc_on,mc_active,mc_active);orderEntryStyle.SetUncheckedStatusImages(mc_checked,mc_checked,mc_checked,mc_checked);
				_orderEntryBtn.ApplyStyles(orderEntryStyle);_orderEntryBtn.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_regular.png",false),theme.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_hover.png",false));
			}
			// The colours are read from the current theme each time, so the selector bar follows a
			// theme switch without being rebuilt.
			if(_timeSalesAnalysis!=null){_timeSalesAnalysis.DateSelectBarStyle.SelectionBrush.Color=Core2.AppContext2.Current2().ThemeColors.Colors.Chart_TimeSalesBarSelectorSelectionColor;
				_timeSalesAnalysis.DateSelectBarStyle.HoverBrush.Color=Core2.AppContext2.Current2().ThemeColors.Colors.Chart_TimeSalesBarSelectorHoverColor;
				_timeSalesAnalysis.DateSelectBarStyle.SmallSelectionBrush.Color=Core2.AppContext2.Current2().ThemeColors.Colors.Chart_TimeSalesBarSmallSizeSelectorSelectionColor;
				_timeSalesAnalysis.DateSelectBarStyle.SmallHoverBrush.Color=Core2.AppContext2.Current2().ThemeColors.Colors.Chart_TimeSalesBarSmallSizeSelectorHoverColor;
				_timeSalesAnalysis.DateSelectBarStyle.SelectionPen.Color=Core2.AppContext2.Current2().ThemeColors.Colors.Chart_TimeSalesBarSelectionPenColor;
				_timeSalesAnalysis.DateSelectBarStyle.SmallSelectionPen.Color=Core2.AppContext2.Current2().ThemeColors.Colors.Chart_TimeSalesBarSelectionPenColor;
				_timeSalesAnalysis.DateSelectBar.SetForeColor(Core2.AppContext2.Current2().ThemeColors.Colors.Chart_TimeSalesDateRangeColor);
			}
			if(_allPriceAnalysis!=null){_allPriceAnalysis.DateSelectBar.SetForeColor(Core2.AppContext2.Current2().ThemeColors.Colors.Chart_AllPriceDateRangeColor);
			}
			if(_toolBar!=null){_toolBar.ThemeChanged();
			}
			if(_instrumentInfoCP!=null) _instrumentInfoCP.ThemeChanged();
			_accountSelector?.ThemeChanged();
			_diagramStrip?.ThemeChanged();
			_techIndicatorsStrip?.ThemeChanged();
		}
		/// <summary>
		/// Localize can run again after a language change. Each text is looked up again from its
		/// resource key, and each tooltip is registered again with the new text.
		/// </summary>
		public override void Localize(){
			base.Localize();
			if(_orderEntryPanel!=null){_orderEntryPanel.Localize();
			}
			if(_priceChart!=null){_priceChart.Localize();}
			if(_allPriceAnalysis!=null){((IAnalysisChart)_allPriceAnalysis).Caption=Localization2.Translate("panel.AllPrice.Name");
			}
			if(panelBidAskInfo!=null){panelBidAskInfo.Localize();
			}
			if(_timeSalesAnalysis!=null){((IAnalysisChart)_timeSalesAnalysis).Caption=Localization2.Translate("chart.timeAndSalesBarAnalysis.Name");
			}
			if(toolBtnCP!=null){toolBtnCP.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.OverlayTooltip");}
			if(_toolsToolStrip!=null){_toolsToolStrip.Localize();}
			if(_toolBar!=null){_toolBar.Localize();}
			// The first two drop-down items keep their resource key in Tag, so the menu needs at
			// least two items. A Tag that is not a string passes null to the lookup.
			if(dateCBCP!=null){dateCBCP.DropDownItems[0].Text=Localization2.Translate(dateCBCP.DropDownItems[0].Tag as string);
				dateCBCP.DropDownItems[1].Text=Localization2.Translate(dateCBCP.DropDownItems[1].Tag as string);dateCBCP.Tooltip=Localization2.Translate("chart.timeframeselector.rangeDateButton.ToolTip");
			}
			if(_drawingBtn!=null){_drawingBtn.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.drawingButton.ToolTip");
				_drawingBtn.ToolStripItemText=Localization2.Translate("chart.autoHideToolStripItem.drawingTool");}
			if(_analyticsBtn!=null){_analyticsBtn.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.AnalyseToolsButton.ToolTip");_analyticsBtn.ToolStripItemText=Localization2.Translate("chart.autoHideToolStripItem.analyseTools");
			}
			if(TradingOnBtnCP!=null){TradingOnBtnCP.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.mouseTradeButton.ToolTip");
			}
			if(_orderEntryBtn!=null){_orderEntryBtn.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.oeButton.ToolTip");
			}
			if(newBtnCP!=null){newBtnCP.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.addIndicator.ButtonToolTip");
			}
			if(_objectManagerBtn!=null){_objectManagerBtn.Tooltip=Localization2.Translate("chart.ChartSymbolSelector.objectManager.ButtonToolTip");
			}
			if(_templateBtn!=null){_templateBtn.Tooltip=Localization2.Translate("chart.TemplateList.TemplateButton.Tooltip");}
			if(_instrLookup!=null){_instrLookup.Localize();
			}
			if(_accountSelector!=null){ToolTipManager.Current().SetToolTip((Control)_accountSelector,Localization2.Translate("chart.ChartPanel.accountLookup.ToolTip"),false,false);
			}
			if(_accountSelector!=null){_accountSelector.UpdateTexts();}
			// Period items are translated through the key "chart.tool." plus the lowercased item
			// value. For example, a value of Line looks up "chart.tool.line".
			if(drawingTypeComboBox!=null){foreach(Utils.ComboItem t in drawingTypeComboBox.Items){t.Text=Localization2.Translate("chart.tool."+t.value.ToString().ToLower());
				}ToolTipManager.Current().SetToolTip((Control)drawingTypeComboBox,Localization2.Translate("chart.StyleButton.ToolTip"),false,false);drawingTypeComboBox.ToolStripItemText=Localization2.Translate("chart.autoHideToolStripItem.drawingStyle");}
			// Range items use their value text directly as the resource key.
			if(_rangeCombo!=null){foreach(Utils.ComboItem t in _rangeCombo.Items){t.Text=Localization2.Translate(t.value.ToString());
				}ToolTipManager.Current().SetToolTip((Control)_rangeCombo,Localization2.Translate("chart.timeframeselector.rangeButton.ToolTip"),false,false);_rangeCombo.ToolStripItemText=Localization2.Translate("chart.autoHideToolStripItem.dataPeriod");
			}
			if(widget!=null)((ChartHost)widget).Localize();
			if(_instrumentInfoCP!=null){_instrumentInfoCP.Localize();}
			_accountSelector?.Localize();
		}
		/// <summary>
		/// This runs on every update and decides whether the mouse-trading and order-entry buttons
		/// are enabled and shown, based on view-only mode, instrument type, feature flags and
		/// trading permission.
		/// </summary>
		public override void UpdateTotal(){base.UpdateTotal();
			_orderEntryPanel?.Tick();
			if(_priceChart!=null){_priceChart.UpdateTotal();}
			if(panelBidAskInfo!=null){panelBidAskInfo.UpdateTotal();
			}
			var instrument=Instrument;
			// Mouse trading starts as allowed only outside view-only mode, and never for option
			// instruments. A null instrument does not block it.
			bool enable=!Utils.IsViewOnly() && (instrument==null || instrument.InstrType!=InstrumentTypeEnum.OPTIONS);
			// Visibility of the mouse-trading button depends only on the PROTECTIVE_ORDERS feature
			// flag. The order-entry button also needs _orderEntryAllowed.
			bool trading_activity=!_dataContext.FeatureFlags.IsHidden("PROTECTIVE_ORDERS");
			bool is_trading_activity=_orderEntryAllowed && !_dataContext.FeatureFlags.IsHidden("PROTECTIVE_ORDERS");
			// Permissions are checked only when the host has a data cache. Without one, enable
			// keeps the value from the view-only and instrument test.
			if(widget!=null && widget.ViewSettings.GetDataCache()!=null){
				// A missing FDataCache counts as not permitted because of the ?? false. Trading
				// also has to be enabled in the session's account data.
				enable&=(((DataCacheBusinessObject)widget.ViewSettings.GetDataCache()).FDataCache?.GetPermissions().IsAllowed("FUNCTION_TRADING",widget.ViewSettings.GetDataCache())??false) && Core2.AppContext.AppSession().AccountData.TradingStatus.IsEnabled();
			}
			// The button is touched only when its state actually differs. This keeps
			// RefreshCursorState from running on every tick. View-only is applied again, so the
			// button stays disabled in view-only mode whatever enable holds.
			if(TradingOnBtnCP!=null && (TradingOnBtnCP.Enabled!=enable || ((Control)TradingOnBtnCP).Visible!=trading_activity)){TradingOnBtnCP.Enabled=!Utils.IsViewOnly() && enable;((Control)TradingOnBtnCP).Visible=trading_activity;
				RefreshCursorState();}
			// Order-entry visibility follows the same change-only rule. UpdateOrderEntryVisibility
			// runs only when the button is shown or hidden.
			if(_orderEntryBtn!=null && ((Control)_orderEntryBtn).Visible!=is_trading_activity){((Control)_orderEntryBtn).Visible=is_trading_activity;
				UpdateOrderEntryVisibility();}
		}
		public override void UpdateGraphics(){base.UpdateGraphics();
			_orderEntryPanel?.UpdateGraphics();}
		public override void UpdateItems(){base.UpdateItems();
			if(_priceChart!=null){_priceChart.UpdateItems();}if(panelBidAskInfo!=null){panelBidAskInfo.UpdateItems();}}
	}
}
