using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.controls.element.Scalper;
using Resources;
using RoundingSetting = Charting.CheckedValue;
using OrderEntry;
using Positions;
using Pricing;
using ComboItem = com.TalnoNor.Trading.util.Utils.ComboItem;

using ScalperAutocenterType = Scalper.AutocenterType;
using PenSettings = ChartStyles.LineStyle;
using EditorKind = ChartStyles.PropertyEditorKind;
namespace Scalper
{
    public partial class ScalperControl : System.Windows.Forms.Control, IElement, IQuoteListener, IPropertyProvider, ISetProperty
    {
        public System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList arrayList1 = new System.Collections.ArrayList();
                string list = null;
                string valuegroup = null;

                list = "property.General";

                arrayList1.Add(new PropertyItem("property.BackGrounColor", HighlightColor.ToArgb(), 2, list) { ValueGroup = 10 });

                arrayList1.Add(new PropertyItem("property.weakGrid",
                    new PenSettings(GridColor, BottomPadding, LevelSpacing)
                    {
                        IsEx = true,
                        _convertForeignValues = weakGridEnabled
                    }, 187, list) { ValueGroup = 0, _fltr__filterForeignValues = { "property.weakGridStep" } });

                var weakGridStep = new PropertyItem("property.weakGridStep", RowHeight, 0, list)
                { ValueGroup = 1, _dependence = weakGridEnabled, defValue = weakGridEnabled };
                weakGridStep.SetMinValue(1);
                arrayList1.Add(weakGridStep);

                arrayList1.Add(new PropertyItem("property.strongGrid",
                    new PenSettings(TextColor, LeftPadding, TopPadding)
                    {
                        IsEx = true,
                        _convertForeignValues = strongGridEnabled
                    }, 187, list) { ValueGroup = 2, _fltr__filterForeignValues = { "property.strongGridStep" } });

                var strongGridStep = new PropertyItem("property.strongGridStep", ColumnWidth, 0, list)
                { ValueGroup = 3, _dependence = strongGridEnabled, defValue = strongGridEnabled };
                strongGridStep.SetMinValue(1);
                arrayList1.Add(strongGridStep);

                arrayList1.Add(new PropertyItem("property.Autocenter", autocenterEnabled, 4, list)
                { ValueGroup = 4, ToolTip = Localizer.GetString("property.Autocenter.Tooltip"), _fltr__filterForeignValues = { "property.AutocenterType" } });

                var comboVis = new List<ComboItem>();
                comboVis.Add(new ComboItem(Localizer.GetString("panel.scalper.autocenterType.center"), (int)ScalperAutocenterType.Center));
                comboVis.Add(new ComboItem(Localizer.GetString("panel.scalper.autocenterType.bid"), (int)ScalperAutocenterType.Bid));
                comboVis.Add(new ComboItem(Localizer.GetString("panel.scalper.autocenterType.ask"), (int)ScalperAutocenterType.Ask));

                arrayList1.Add(new PropertyItem("property.AutocenterType", (int)autocenterType, 185, list)
                { ValueGroup = 5, DefValue = 0, Combo = comboVis.ToArray(), _dependence = autocenterEnabled });

                list = "property.Trading";

                arrayList1.Add(new PropertyItem("property.scalper.setup.comboCancelPopType", (int)PrimarySwitcher, 185, list)
                {
                    ValueGroup = 0,
                    DefValue = 0,
                    Combo = new object[] {
                        new ComboItem(Localizer.GetString("property.scalper.setup.comboPopTypeItem.LIFO"), 0),
                        new ComboItem(Localizer.GetString("property.scalper.setup.comboPopTypeItem.FIFO"), 1)},
                    ToolTip = Localizer.GetString("property.scalper.setup.comboCancelPopType.tooltip")
                });
                arrayList1.Add(new PropertyItem("property.scalper.setup.comboReplacePopType", (int)SecondarySwitcher, 185, list)
                {
                    ValueGroup = 1,
                    DefValue = 0,
                    Combo = new object[] {
                        new ComboItem(Localizer.GetString("property.scalper.setup.comboPopTypeItem.LIFO"), 0),
                        new ComboItem(Localizer.GetString("property.scalper.setup.comboPopTypeItem.FIFO"), 1)},
                    ToolTip = Localizer.GetString("property.scalper.setup.comboReplacePopType.tooltip")
                });


                if (isCompactMode)
                {
                    if (orderEntryPanel != null)
                    {
                        var sepItemName = "#1#" + Localizer.GetString("property.SeparatorGroup.QuickTrading");

                        var p29 = new PropertyItem("property.OE_ShowBuyMarketSellMarket", orderEntryPanel.IsAdvancedCommentVisible, 4, list);
                        p29.ValueGroup = 0;
                        p29.CategoryItemName = sepItemName;
                        arrayList1.Add(p29);

                        if (AdvancedOrderEntry.CanChangeCloseReverseOrder)
                        {
                            var p300 = new PropertyItem("property.OE_ShowSellBidBuyASk", orderEntryPanel.IsLimitButtonVisible, 4, list);
                            p300.ValueGroup = 1;
                            p300.CategoryItemName = sepItemName;
                            arrayList1.Add(p300);

                            var pyyy = new PropertyItem("property.OE_AddBidAddAsk", orderEntryPanel.IsMarketButtonVisible, 4, list);
                            pyyy.ValueGroup = 2;
                            pyyy.CategoryItemName = sepItemName;
                            arrayList1.Add(pyyy);
                        }

                        sepItemName = "#2#" + Localizer.GetString("property.SeparatorViewButtons");

                        if (!Localizer.IsHidden("panel.newOrderEntry.closePosButton"))
                        {
                            var p30 = new PropertyItem("OE_ClosePos", orderEntryPanel.ClosePosButtonVisible, 4, list);
                            p30.SetDisplayName(Localizer.GetString("panel.newOrderEntry.closePosButton"));
                            p30.ValueGroup = 0;
                            p30.CategoryItemName = sepItemName;
                            arrayList1.Add(p30);
                        }
                        if (!Localizer.IsHidden("panel.newOrderEntry.reversePosButton"))
                        {
                            var p31 = new PropertyItem("OE_ReversePos", orderEntryPanel.ReversePosButtonVisible, 4, list);
                            p31.SetDisplayName(Localizer.GetString("panel.newOrderEntry.reversePosButton"));
                            p31.ValueGroup = 1;
                            p31.CategoryItemName = sepItemName;
                            arrayList1.Add(p31);
                        }
                        if (!Localizer.IsHidden("panel.newOrderEntry.cancelBidsButton"))
                        {
                            var p32 = new PropertyItem("OE_CancelBids", orderEntryPanel.CancelBidsButtonVisible, 4, list);
                            p32.SetDisplayName(Localizer.GetString("panel.newOrderEntry.cancelBidsButton"));
                            p32.ValueGroup = 2;
                            p32.CategoryItemName = sepItemName;
                            arrayList1.Add(p32);
                        }
                        if (!Localizer.IsHidden("panel.newOrderEntry.cancelAsksButton"))
                        {
                            var p33 = new PropertyItem("OE_CancelAsks", orderEntryPanel.CancelAsksButtonVisible, 4, list);
                            p33.SetDisplayName(Localizer.GetString("panel.newOrderEntry.cancelAsksButton"));
                            p33.ValueGroup = 3;
                            p33.CategoryItemName = sepItemName;
                            arrayList1.Add(p33);
                        }
                        if (!Localizer.IsHidden("panel.newOrderEntry.cancelAllButton"))
                        {
                            var p34 = new PropertyItem("OE_CancelAll", orderEntryPanel.CancelAllButtonVisible, 4, list);
                            p34.SetDisplayName(Localizer.GetString("panel.newOrderEntry.cancelAllButton"));
                            p34.ValueGroup = 4;
                            p34.CategoryItemName = sepItemName;
                            arrayList1.Add(p34);
                        }
                    }
                }
                else
                {

                    arrayList1.Add(new PropertyItem("property.ScalperProductType", (int)productType, 185, Utils.ShowProductType ? list : "property.hidden")
                    {
                        ValueGroup = 1,
                        DefValue = 0,
                        Combo = new object[] {
                        new ComboItem(Localizer.GetString("ScalperProductType.GeneralDefaults"), -1) }
                        .Concat(Core2.AppContext.AppSession().AccountData.DCache.ProductTypes
                            .Select((j) => (object)new ComboItem(Localizer.GetString("ProductType." + j.ToString()), (int)j))).ToArray()
                    });
                    var limitPositionPr = new PropertyItem("property.LimitPosition", ((decimal)limitPosition).ToString(),
                        3, list)
                    { ValueGroup = 2, Validator = MarketDepthPanel.ValidateDecimalProperty };
                    limitPositionPr.SetMinValue(1);
                    limitPositionPr.SetStep(1);
                    limitPositionPr.SetPlaces(0);
                    arrayList1.Add(limitPositionPr);
                    arrayList1.Add(new PropertyItem("property.CancewelroTofterClosePos", cancewelroTofterClosePos, 4, list)
                    { ValueGroup = 3 });
                    arrayList1.Add(new PropertyItem("property.CancelOrdersBeforeOpenPos", cancelOrdersBeforeOpenPos, 4, list)
                    { ValueGroup = 4 });

                    var contrSLName = stopLossAllowed && slTpAllowed ? list : "property.hidden";
                    var contrTPName = takeProfitAllowed && slTpAllowed ? list : "property.hidden";

                    arrayList1.Add(new PropertyItem("property.SL_Enabled", IsStopLossEnabled, 4, contrSLName)
                    { ValueGroup = 6 });
                    arrayList1.Add(new PropertyItem("property.TP_Enabled", IsTakeProfitEnabled, 4, contrTPName)
                    { ValueGroup = 7 });


                    var openOffsetMode = new List<OffsetModeView> { OffsetModeView.Points };

                    if (PriceCalculator.CanGetCurrencyOffsetBySymbol())
                    {
                        openOffsetMode.Add(OffsetModeView.Percent);
                    }

                    var comboOpenOffsetMode = openOffsetMode.Select(v => new ComboItem(Localizer.GetString("property.OffsetMode." + v.ToString()), (int)v)).ToList();

                    var openOffsetModepr = new PropertyItem("property.OffsetIn", (int)offsetMode, 185, list, comboOpenOffsetMode.ToArray())
                    {
                        ValueGroup = 8
                        ,
                        Enabled = comboOpenOffsetMode.Count > 1
                        ,
                        _fltr__filterForeignValues = { "property.SL_VALUE", "property.TP_VALUE", "property.SL_VALUE_PERCENT", "property.TP_VALUE_PERCENT" },
                        EditorKind = EditorKind.RadioButtons

                    };
                    arrayList1.Add(openOffsetModepr);

                    var parSL = new PropertyItem("property.SL_VALUE", stopLossValue, 210, contrSLName)
                    {
                        defValue = new[]{ OffsetModeView.Points, OffsetModeView.Currency,  OffsetModeView.TicksFractionalForForex},
                        Enabled = offsetMode != OffsetModeView.Percent,
                        ValueGroup = 9
                    };
                    parSL.SetNumericValue(new NumericValue(stopLossValue, Instrument?.PointSize ?? 0, Instrument == null ? OffsetModeView.Points : offsetMode));
                    arrayList1.Add(parSL);
                    var parTP = new PropertyItem("property.TP_VALUE", takeProfitValue, 210, contrTPName)
                    {
                        defValue = new[]{ OffsetModeView.Points, OffsetModeView.Currency,  OffsetModeView.TicksFractionalForForex},
                        Enabled = offsetMode != OffsetModeView.Percent,
                        ValueGroup = 10
                    };
                    parTP.SetNumericValue(new NumericValue(takeProfitValue, Instrument?.PointSize ?? 0, Instrument == null ? OffsetModeView.Points : offsetMode));
                    arrayList1.Add(parTP);
                    var parSLPercent = new PropertyItem("property.SL_VALUE_PERCENT", stopLossPercent, 1, contrSLName)
                    {
                        defValue = new[] { OffsetModeView.Percent },
                        Enabled = offsetMode == OffsetModeView.Percent,
                        ValueGroup = 9
                    };
                    parSLPercent.SetDisplayName(Localizer.GetString("property.SL_VALUE"));
                    parSLPercent.SetPlaces(2);
                    parSLPercent.SetStep(0.01);
                    parSLPercent.SetMinValue(0.01);
                    arrayList1.Add(parSLPercent);
                    var parTPPercent = new PropertyItem("property.TP_VALUE_PERCENT", takeProfitPercent, 1, contrTPName)
                    {
                        defValue = new[] { OffsetModeView.Percent },
                        Enabled = offsetMode == OffsetModeView.Percent,
                        ValueGroup = 10
                    };
                    parTPPercent.SetDisplayName(Localizer.GetString("property.TP_VALUE"));
                    parTPPercent.SetPlaces(2);
                    parTPPercent.SetStep(0.01);
                    parTPPercent.SetMinValue(0.01);
                    arrayList1.Add(parTPPercent);


                    var parTrailingStop = new PropertyItem("property.TR_ST_Value", trailingStopValue, 210, contrSLName)
                    {
                        ValueGroup = 11
                    };
                    parTrailingStop.SetNumericValue(new NumericValue(trailingStopValue, Instrument?.PointSize ?? 0, Instrument == null ? OffsetModeView.Points : offsetMode == OffsetModeView.Percent ? OffsetModeView.Points : offsetMode));
                    arrayList1.Add(parTrailingStop);


                }
                if (!isCompactMode)
                {
                    //
                    //working sizes
                    //
                    for (var i = 0; i < workingQuantities.Length; i++)
                    {

                        valuegroup = "#" + i.ToString() + "#" + "property.WorkingQty" + (i + 1).ToString();

                        var workingQty = new PropertyItem("property.WorkingQty" + i.ToString(), ((decimal)workingQuantities[i].WorkingQty).ToString(), 3, list)
                        {
                            ValueGroup = 1,
                            CategoryItemName = valuegroup,
                            Validator = MarketDepthPanel.ValidateNumericProperty
                        };
                        workingQty.SetMinValue(0.01);
                        workingQty.SetDisplayName(Localizer.GetString("property.WorkingQty"));
                        arrayList1.Add(workingQty);
                        var increaseQty = new PropertyItem("property.IncreaseQty" + i.ToString(), ((decimal)workingQuantities[i].IncreaseQty).ToString(),
                            3, list)
                        {
                            ValueGroup = 2,
                            CategoryItemName = valuegroup,
                            Validator = MarketDepthPanel.ValidateNumericProperty
                        };
                        increaseQty.SetMinValue(0.01);
                        increaseQty.SetDisplayName(Localizer.GetString("property.IncreaseQty"));
                        arrayList1.Add(increaseQty);
                        var decreaseQty = new PropertyItem("property.DecreaseQty" + i.ToString(), ((decimal)workingQuantities[i].DecreaseQty).ToString(),
                            3, list)
                        {
                            ValueGroup = 3,
                            CategoryItemName = valuegroup,
                            Validator = MarketDepthPanel.ValidateNumericProperty
                        };
                        decreaseQty.SetMinValue(0.01);
                        decreaseQty.SetDisplayName(Localizer.GetString("property.DecreaseQty"));
                        arrayList1.Add(decreaseQty);
                    }
                    var tradingModels = new List<ScalperTradingModel>() { tradingModel1.Clone(), tradingModel2.Clone(), tradingModel3.Clone(), tradingModel4.Clone() };
                    var pr66 = new PropertyItem("ScalperTradingModel", tradingModels, 191, list)
                    {
                        Combo = new object[] { Instrument },
                        CategoryItemName = valuegroup,
                        ValueGroup = 66
                    };
                    arrayList1.Add(pr66);
                    //
                    //time and sales properties
                    //

                    list = "property.Time & Sales chart"; valuegroup = null;

                    arrayList1.Add(new PropertyItem("property.TicksMode", tickRenderer.ShowQuotes ? (int)TimeSalesMode.Quotes_Trades : (int)TimeSalesMode.Trades, 185, list)
                    {
                        ValueGroup = 0,
                        Combo = new ComboItem[]
                        {
                            new ComboItem(Localizer.GetString("property.Mode.Trages & Quotes"), 1),
                            new ComboItem(Localizer.GetString("property.Mode.Trades"), 0),
                        }.ToArray(),
                        CategoryItemName = valuegroup,
                        _fltr__filterForeignValues = new List<string> { "property.TicksMode.QuoteShift" }
                    });
                    var quoteShift = new PropertyItem("property.TicksMode.QuoteShift", tickRenderer.QuoteShift, 0, list)
                    {
                        ValueGroup = 1,
                        _dependence = tickRenderer.ShowQuotes,
                        defValue = (int)TimeSalesMode.Quotes_Trades,
                        CategoryItemName = valuegroup
                    };
                    quoteShift.SetMinValue(1);
                    arrayList1.Add(quoteShift);

                    valuegroup = "#1#property.Filters";

                    var minShownSize = new PropertyItem("property.MinShownSize", Convert.ToDecimal(timeSalesSettings.MinShownSize).ToString(), 3, list)
                    {
                        ValueGroup = 1,
                        CategoryItemName = valuegroup,
                        Validator = MarketDepthPanel.ValidateNumericProperty
                    };
                    minShownSize.SetMinValue(0.00000001);
                    arrayList1.Add(minShownSize);
                    var monitoredSize = new PropertyItem("property.MonitoredSize", Convert.ToDecimal(timeSalesSettings.MonitoredSize).ToString(), 3, list)
                    {
                        ValueGroup = 2,
                        CategoryItemName = valuegroup,
                        Validator = MarketDepthPanel.ValidateNumericProperty
                    };
                    monitoredSize.SetMinValue(0.00000001);
                    arrayList1.Add(monitoredSize);
                    valuegroup = "#2#property.Appearence";
                    ColorPair p23 = new ColorPair(timeSalesSettings.TradeAskBackColor, timeSalesSettings.TradeAskForeColor);
                    arrayList1.Add(new PropertyItem("property.TradeAskColors", p23, 183, list)
                    {
                        ValueGroup = 4,
                        CategoryItemName = valuegroup
                    });
                    
                    p23 = new ColorPair(timeSalesSettings.TradeBidBackColor, timeSalesSettings.TradeBidForeColor);
                    arrayList1.Add(new PropertyItem("property.TradeBidColors", p23, 183, list)
                    {
                        ValueGroup = 5,
                        CategoryItemName = valuegroup
                    });
                    p23 = new ColorPair(timeSalesSettings.TradeSpreadBackColor, timeSalesSettings.TradeSpreadForeColor);
                    arrayList1.Add(new PropertyItem("property.TradeSpreadColors", p23, 183, list)
                    {
                        ValueGroup = 6,
                        CategoryItemName = valuegroup
                    });

                    arrayList1.Add(new PropertyItem("property.TickAskStyle", new PenSettings(tickRenderer.AskTickColor, 0, tickRenderer.AskTickWidth)
                    {
                        IsEx = false,
                        _convertForeignWhenChild = true
                    }, 187, list)
                    {
                        ValueGroup = 7,
                        CategoryItemName = valuegroup
                    });


                    arrayList1.Add(new PropertyItem("property.TickBidStyle", new PenSettings(tickRenderer.BidTickColor, 0, tickRenderer.BidTickWidth)
                    {
                        IsEx = false,
                        _convertForeignWhenChild = true
                    }, 187, list)
                    {
                        ValueGroup = 8,
                        CategoryItemName = valuegroup
                    });
                }


                //
                //MD properties
                //



                list = "property.Market depth"; valuegroup = "#0#property.LvL 2 view";

                var MDFont = new PropertyItem("panel.scalper.marketDepthChartRender.Font", marketDepthRenderer.Font.Size, 0, list);
                MDFont.SetMinValue(6);
                MDFont.SetMaxValue(32);
                MDFont.SetStep(1);
                MDFont.CategoryItemName = valuegroup;
                MDFont.ValueGroup = 0;
                arrayList1.Add(MDFont);

                var tickHeight = new PropertyItem("property.TickHeightPixel", marketDepthView.TickHeightPixel, 0, list)
                {
                    ValueGroup = 2,
                    CategoryItemName = valuegroup
                };
                tickHeight.SetMinValue(1);
                arrayList1.Add(tickHeight);

                var VolumeColoringModePr = new PropertyItem("property.VolumeColoringMode", (int)marketDepthRenderer.ColoringMode, 185, list)
                {
                    ValueGroup = 3,
                    EditorKind = EditorKind.ComboBox,
                    _fltr__filterForeignValues = new List<string>(){
                    "panel.scalper.marketDepthChartRender.BestAsk", "panel.scalper.marketDepthChartRender.BestBid", "panel.scalper.marketDepthChartRender.Bids", "panel.scalper.marketDepthChartRender.Asks", "panel.scalper.marketDepthChartRender.CustomMaxVolumeSize"},
                    Combo = new ComboItem[]{
                        new ComboItem(Localizer.GetString("property.enum.VolumeColoringMode.RelativeVolume"), 0),
                        new ComboItem(Localizer.GetString("property.enum.VolumeColoringMode.RevativeCustomVolume"), 1),
                        new ComboItem(Localizer.GetString("property.enum.VolumeColoringMode.StepByMaxVolume"), 2),
                        new ComboItem(Localizer.GetString("property.enum.VolumeColoringMode.RelativeMaxVolume"), 3)}.ToArray()
                };

                VolumeColoringModePr.CategoryItemName = valuegroup;
                arrayList1.Add(VolumeColoringModePr);

                var customMaxVolumeSize = new PropertyItem("panel.scalper.marketDepthChartRender.CustomMaxVolumeSize", (int)marketDepthRenderer.CustomMaxVolumeSize, 0, list)
                {
                    ValueGroup = 4,
                    defValue = new int[] { 1, 3 },
                    _dependence = marketDepthRenderer.ColoringMode == VolumeColoringMode.RelativeCustomVolume || marketDepthRenderer.ColoringMode == VolumeColoringMode.RelativeMaxVolume,
                    CategoryItemName = valuegroup
                };
                customMaxVolumeSize.SetMinValue(1);
                arrayList1.Add(customMaxVolumeSize);

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.ShowSizeInLots", (int)marketDepthRenderer.ShowSizeInLots, 185, list)
                {
                    ValueGroup = 5,
                    DefValue = 0,
                    Combo = new object[] {
                        new ComboItem(Localizer.GetString(
                            "MDLotsMode.General", new string[] { Core2.AppContext.AppSession().GetSettings().UseLots?
                            Localizer.GetString("MDLotsMode.General.lots"):
                            Localizer.GetString("MDLotsMode.General.real size") }, null), 0),
                        new ComboItem(Localizer.GetString("MDLotsMode.RealSize"), 1),
                        new ComboItem(Localizer.GetString("MDLotsMode.Lots"), 2) },
                    CategoryItemName = valuegroup
                });

                var roundSize = new PropertyItem("panel.scalper.marketDepthChartRender.RoundSizeWithPrecision", new RoundingSetting(marketDepthRenderer.RoundSizeEnabled, (double)marketDepthRenderer.RoundSizePrecision), 186, list)
                {
                    ValueGroup = 6,
                    CategoryItemName = valuegroup
                };
                roundSize.SetMinValue(0);
                roundSize.SetMaxValue(10);
                roundSize.SetPlaces(0);
                roundSize.SetStep(1);
                arrayList1.Add(roundSize);

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.ShowVerticalGrid", marketDepthRenderer.ShowVerticalGrid, 4, list)
                {
                    CategoryItemName = valuegroup,
                    ValueGroup = 7
                });

                if (!isCompactMode)
                {
                    var highLightOrders = new PropertyItem("panel.scalper.marketDepthChartRender.HighLightOrders", new RoundingSetting(marketDepthRenderer.HighlightOrdersEnabled, (double)marketDepthRenderer.HighlightOrdersSize), 186, list)
                    {
                        ValueGroup = 8,
                        CategoryItemName = valuegroup
                    };
                    highLightOrders.SetMinValue(0);
                    highLightOrders.SetMaxValue(10000);
                    highLightOrders.SetPlaces(0);
                    highLightOrders.SetStep(1);
                    arrayList1.Add(highLightOrders);
                }// end if

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.ShowPricesInSpread", marketDepthRenderer.ShowPricesInSpread, 4, list)
                {
                    ValueGroup = 9,
                    CategoryItemName = valuegroup
                });
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.CollapseSpread", marketDepthView.CollapseSpread, 4, list)
                {
                    ValueGroup = 9,
                    CategoryItemName = valuegroup
                });

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.ReverseSizeBar", marketDepthRenderer.ReverseSizeBar, 4, list)
                {
                    ValueGroup = 10,
                    CategoryItemName = valuegroup
                });

                if (!isCompactMode)
                {
                    valuegroup = "#1#property.Cumulative size";

                    arrayList1.Add(new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.Visible", cumulativeVolumeRenderer.Visible, 4, list)
                    {
                        ValueGroup = 0,
                        _fltr__filterForeignValues = { "panel.scalper.increaseVolumeIndicatorRenderer.WidthPercent", "panel.scalper.increaseVolumeIndicatorRenderer.Asks", "panel.scalper.increaseVolumeIndicatorRenderer.Bids", "panel.scalper.increaseVolumeIndicatorRenderer.AskFullSumColor", "panel.scalper.increaseVolumeIndicatorRenderer.BidFullSumColor" },
                        CategoryItemName = valuegroup
                    });

                    var widthPercent = new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.WidthPercent", cumulativeVolumeRenderer.WidthPercent, 0, list)
                    {
                        ValueGroup = 1,
                        _dependence = cumulativeVolumeRenderer.Visible,
                        CategoryItemName = valuegroup
                    };
                    widthPercent.SetMinValue(0);
                    widthPercent.SetMaxValue(100);
                    arrayList1.Add(widthPercent);

                    arrayList1.Add(new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.Asks", cumulativeVolumeRenderer.AsksColor.ToArgb(), 2, list)
                    {
                        ValueGroup = 2,
                        _dependence = cumulativeVolumeRenderer.Visible,
                        CategoryItemName = valuegroup
                    });

                    arrayList1.Add(new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.Bids", cumulativeVolumeRenderer.BidsColor.ToArgb(), 2, list)
                    {
                        ValueGroup = 3,
                        _dependence = cumulativeVolumeRenderer.Visible,
                        CategoryItemName = valuegroup
                    });

                    var p0s = new ColorPair(cumulativeVolumeRenderer.AskFullSumBackColor, cumulativeVolumeRenderer.AskFullSumForeColor);
                    arrayList1.Add(new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.AskFullSumColor", p0s, 183, list)
                    {
                        ValueGroup = 4,
                        _dependence = cumulativeVolumeRenderer.Visible,
                        CategoryItemName = valuegroup
                    });

                    var p0ss = new ColorPair(cumulativeVolumeRenderer.BidFullSumBackColor, cumulativeVolumeRenderer.BidFullSumForeColor);
                    arrayList1.Add(new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.BidFullSumColor", p0ss, 183, list)
                    {
                        ValueGroup = 5,
                        _dependence = cumulativeVolumeRenderer.Visible,
                        CategoryItemName = valuegroup
                    });
                }

                valuegroup = "#2#property.Lvl 2 view";

                var pxf = new ColorPair(marketDepthRenderer.AsksBackColor, marketDepthRenderer.AsksForeColor);
               
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.Asks", pxf, 183, list)
                {
                    ValueGroup = 1,
                    defValue = new int[] { 1, 0 },
                    _dependence = !(marketDepthRenderer.ColoringMode == VolumeColoringMode.RelativeMaxVolume || marketDepthRenderer.ColoringMode == VolumeColoringMode.StepByMaxVolume),
                    CategoryItemName = valuegroup
                });

                var p1s = new ColorPair(marketDepthRenderer.BidsBackColor, marketDepthRenderer.BidsForeColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.Bids", p1s, 183, list)
                {
                    ValueGroup = 2,
                    defValue = new int[] { 1, 0 },
                    _dependence = !(marketDepthRenderer.ColoringMode == VolumeColoringMode.RelativeMaxVolume || marketDepthRenderer.ColoringMode == VolumeColoringMode.StepByMaxVolume),
                    CategoryItemName = valuegroup
                });

                var p2s = new ColorPair(marketDepthRenderer.SpreadBackColor, marketDepthRenderer.SpreadForeColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.Spreads", p2s, 183, list)
                {
                    ValueGroup = 5,
                    CategoryItemName = valuegroup
                });

                var p3s = new ColorPair(marketDepthRenderer.BestAskBackColor, marketDepthRenderer.BestAskForeColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.BestAsk", p3s, 183, list)
                {
                    ValueGroup = 3,
                    defValue = new int[] { 1, 0 },
                    _dependence = !(marketDepthRenderer.ColoringMode == VolumeColoringMode.RelativeMaxVolume || marketDepthRenderer.ColoringMode == VolumeColoringMode.StepByMaxVolume),
                    CategoryItemName = valuegroup
                });

                var p4s = new ColorPair(marketDepthRenderer.BestBidBackColor, marketDepthRenderer.BestBidForeColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.BestBid", p4s, 183, list)
                {
                    ValueGroup = 4,
                    defValue = new int[] { 1, 0 },
                    _dependence = !(marketDepthRenderer.ColoringMode == VolumeColoringMode.RelativeMaxVolume || marketDepthRenderer.ColoringMode == VolumeColoringMode.StepByMaxVolume),
                    CategoryItemName = valuegroup
                });



                valuegroup = "#2#property.Additional";

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.Hover",
                    new PenSettings(marketDepthRenderer.HoverColor, marketDepthRenderer.HoverStyle, marketDepthRenderer.HoverWidth)
                    {
                        IsEx = false
                    }, 187, list)
                {
                    ValueGroup = 10,
                    CategoryItemName = valuegroup
                });

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.Grid", marketDepthRenderer.GridColor.ToArgb(), 2, list)
                {
                    ValueGroup = 11,
                    CategoryItemName = valuegroup
                });

                valuegroup = "#2#property.Coloring scheme";
                var p15 = new ColorPair(marketDepthRenderer.VolumeAskBackColor, marketDepthRenderer.VolumeAskForeColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.VolumeAskTextColor", p15, 183, list)
                {
                    ValueGroup = 4,
                    CategoryItemName = valuegroup
                });

                var p16 = new ColorPair(marketDepthRenderer.VolumeBidBackColor, marketDepthRenderer.VolumeBidForeColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.VolumeBidTextColor", p16, 183, list)
                {
                    ValueGroup = 5,
                    CategoryItemName = valuegroup
                });

                if (!isCompactMode)
                {
                    var p17 = new ColorPair(marketDepthRenderer.PlusOrderBackColor, marketDepthRenderer.PlusOrderForeColor);
                    arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.PlusOrderTextColor", p17, 183, list)
                    {
                        ValueGroup = 6,
                        CategoryItemName = valuegroup
                    });

                    var p18 = new ColorPair(marketDepthRenderer.MinusOrderBackColor, marketDepthRenderer.MinusOrderForeColor);
                    arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.MinusOrderTextColor", p18, 183, list)
                    {
                        ValueGroup = 7,
                        CategoryItemName = valuegroup
                    });
                }// end if

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.MaxVolumeAskBackgroundColor", marketDepthRenderer.MaxVolumeAskBackgroundColor.ToArgb(), 2, list)
                {
                    ValueGroup = 8,
                    CategoryItemName = valuegroup
                });

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.MaxVolumeBidBackgroundColor", marketDepthRenderer.MaxVolumeBidBackgroundColor.ToArgb(), 2, list)
                {
                    ValueGroup = 9,
                    CategoryItemName = valuegroup
                });

                valuegroup = "#2#property.Trading";

                if (orderSettings != null)
                {
                    ArrayList tradeArr = orderSettings.Properties;
                    foreach (PropertyItem p48 in tradeArr)
                    {
                        if (p48.GetCategoryName() != "property.hidden")
                        {
                            p48.SetCategoryName(list);
                        }
                           
                        p48.CategoryItemName = valuegroup;
                    }
                    arrayList1.AddRange(tradeArr);
                }

                var pcmc0 = new PropertyItem("property.PositionPenStyle", new PenSettings(marketDepthRenderer.TradingLineColor, marketDepthRenderer.PositionLineStyle, marketDepthRenderer.PositionLineWidth)
                {
                    IsEx = true,
                    _convertForeignValues = marketDepthRenderer.PositionLineEnabled,
                    _convertForeignOnChange = true
                }, 187, list)
                {
                    ValueGroup = 10,
                    CategoryItemName = valuegroup
                };
                arrayList1.Add(pcmc0);

                var pcmc1 = new PropertyItem("property.OrderPenStyle", new PenSettings(marketDepthRenderer.TradingLineColor, marketDepthRenderer.OrderLineStyle, marketDepthRenderer.OrderLineWidth)
                {
                    IsEx = true,
                    _convertForeignValues = marketDepthRenderer.OrderLineEnabled,
                    _convertForeignOnChange = true
                }, 187, list)
                {
                    ValueGroup = 10,
                    CategoryItemName = valuegroup
                };
                arrayList1.Add(pcmc1);

                if (!isCompactMode)
                {
                    //
                    //impulse indicator
                    //

                    list = "property.Impulse indicator";
                    for (int i = 0; i < impulseIndicators.Length; i++)
                    {
                        arrayList1.Add(new PropertyItem("property.SymbolEnabled" + (i + 1).ToString(), impulseIndicators[i].Enabled, 4, list)
                        {
                            ValueGroup = i * 10,
                            _fltr__filterForeignValues = { "property.BarMaxVolume" + (i + 1).ToString(), "property.Symbol" + (i + 1).ToString() }
                        });

                        var red = impulseIndicators[i].Symbol != null ? impulseIndicators[i].Symbol.InstrumentDescription : null;
                        arrayList1.Add(new PropertyItem("property.Symbol" + (i + 1).ToString(), red, 55, list)
                        {
                            ValueGroup = 1 + i * 10,
                            _dependence = impulseIndicators[i].Enabled,
                            defValue = true
                        });
                        var barMaxVolume = new PropertyItem("property.BarMaxVolume" + (i + 1).ToString(), impulseIndicators[i].BarMaxVolume, 1, list)
                        {
                            ValueGroup = 2 + i * 10,
                            _dependence = impulseIndicators[i].Enabled,
                            defValue = true
                        };
                        barMaxVolume.SetMinValue(1);
                        barMaxVolume.SetStep(1);
                        barMaxVolume.SetPlaces(0);
                        arrayList1.Add(barMaxVolume);
                    }

                    valuegroup = "#1#property.Appearence";
                    var impType = new PropertyItem("property.Mode", (int)impulseIndicators[0].Mode, 185, list)
                    {
                        ValueGroup = 40,
                        CategoryItemName = valuegroup,
                        Combo = new ComboItem[]{
                            new ComboItem(Localizer.GetString("enum.ImpulseIndicatorType."+ImpulseIndicatorType.ByVolume.ToString()), 0),
                            new ComboItem(Localizer.GetString("enum.ImpulseIndicatorType."+ImpulseIndicatorType.ByAmount.ToString()), 1) }.ToArray()
                    };
                    arrayList1.Add(impType);

                    var timeInterval = new PropertyItem("property.TimeInterval, s", (int)impulseIndicators[0].TimeInterval / 1000, 0, list)
                    {
                        ValueGroup = 41,
                        CategoryItemName = valuegroup
                    };
                    timeInterval.SetMinValue(1);
                    arrayList1.Add(timeInterval);
                    var barHeight = new PropertyItem("property.BarHeight, %", impulseIndicators[0].BarHeight, 0, list)
                    {
                        ValueGroup = 42,
                        CategoryItemName = valuegroup
                    };
                    barHeight.SetMinValue(1);
                    barHeight.SetMaxValue(100);
                    arrayList1.Add(barHeight);

                    valuegroup = "#2#property.Colors";
                    arrayList1.Add(new PropertyItem("property.BuyBar", impulseIndicators[0].BuyBarColor.ToArgb(), 2, list)
                    {
                        ValueGroup = 0,
                        CategoryItemName = valuegroup
                    });
                    arrayList1.Add(new PropertyItem("property.BuyBarOverflow", impulseIndicators[0].BuyBarOverflowColor.ToArgb(), 2, list)
                    {
                        ValueGroup = 1,
                        CategoryItemName = valuegroup
                    });
                    arrayList1.Add(new PropertyItem("property.SellBar", impulseIndicators[0].SellBarColor.ToArgb(), 2, list)
                    {
                        ValueGroup = 2,
                        CategoryItemName = valuegroup
                    });
                    arrayList1.Add(new PropertyItem("property.SellBarOverflow", impulseIndicators[0].SellBarOverflowColor.ToArgb(), 2, list)
                    {
                        ValueGroup = 3,
                        CategoryItemName = valuegroup
                    });
                    //
                    // "property.Overlays"
                    //

                    list = "property.Overlay indicator";
                    for (int i = 0; i < overlays.Length; i++)
                    {
                        valuegroup = "#" + i.ToString() + "#" + "property.Overlay " + (i + 1).ToString();

                        var overlayVisible = new PropertyItem("property.OverlayVisible" + (i + 1).ToString(), overlays[i].Visible, 4, list)
                        {
                            ValueGroup = i * 10,
                            _fltr__filterForeignValues = { "property.OverlaySymbol" + (i + 1).ToString(), "property.OverlayDataType" + (i + 1).ToString(), "property.OverlayStyle" + (i + 1).ToString() },
                            CategoryItemName = valuegroup
                        };
                        overlayVisible.SetDisplayName(Localizer.GetString("panel.scalper.OverlayVisible"));
                        arrayList1.Add(overlayVisible);

                        var obj = overlays[i].Symbol != null ? overlays[i].Symbol.InstrumentDescription : null;
                        var overlaySymbol = new PropertyItem("property.OverlaySymbol" + (i + 1).ToString(), obj, 55, list)
                        {
                            ValueGroup = 1 + i * 10,
                            CategoryItemName = valuegroup,
                            _dependence = overlays[i].Visible,
                            defValue = true
                        };
                        overlaySymbol.SetDisplayName(Localizer.GetString("panel.scalper.OverlaySymbol"));
                        arrayList1.Add(overlaySymbol);

                        var overlayDataType = new PropertyItem("property.OverlayDataType" + (i + 1).ToString(), overlays[i].DataType, 185, list)
                        {
                            ValueGroup = 2 + i * 10,
                            Combo = new ComboItem[]{
                                new ComboItem(Localizer.GetString("property.Bid"), 1),
                                new ComboItem(Localizer.GetString("property.Ask"), 1000),
                                new ComboItem(Localizer.GetString("property.Last"), 4)}.ToArray(),
                            CategoryItemName = valuegroup,
                            _dependence = overlays[i].Visible,
                            defValue = true
                        };
                        overlayDataType.SetDisplayName(Localizer.GetString("panel.scalper.OverlayDataType"));
                        arrayList1.Add(overlayDataType);

                        var overlayStyle = new PropertyItem("property.OverlayStyle" + (i + 1).ToString(), new PenSettings(overlays[i].LineColor, overlays[i].LineStyle, overlays[i].LineWidth)
                        {
                            IsEx = false,
                            _convertForeignValues = true
                        }, 187, list)
                        {

                            ValueGroup = 3 + i * 10,
                            CategoryItemName = valuegroup,
                            _dependence = overlays[i].Visible,
                            defValue = true
                        };
                        overlayStyle.SetDisplayName(Localizer.GetString("panel.scalper.OverlayStyle"));
                        arrayList1.Add(overlayStyle);

                    }

                    valuegroup = "#5#property.Overlays";

                    if (overlays.Length > 0)
                    {
                        var overlayShift = new PropertyItem("property.OverlayShift", overlays[0].Shift, 0, list)
                        {
                            ValueGroup = 44,
                            CategoryItemName = valuegroup
                        };
                        overlayShift.SetMinValue(1);
                        overlayShift.SetMaxValue(10);
                        overlayShift.SetDisplayName(Localizer.GetString("panel.scalper.OverlayShift"));
                        arrayList1.Add(overlayShift);
                        var priceMarkerVisible = new PropertyItem("property.PriceMarkerVisible", overlays[0].PriceMarkerVisible, 4, list)
                        {
                            ValueGroup = 45,
                            CategoryItemName = valuegroup
                        };
                        priceMarkerVisible.SetDisplayName(Localizer.GetString("property.PriceMarkerVisible"));
                        arrayList1.Add(priceMarkerVisible);
                        var rightMarginPercent = new PropertyItem("property.RightMarginPercent", overlays[0].RightMarginPercent, 0, list)
                        {
                            ValueGroup = 46,
                            CategoryItemName = valuegroup
                        };
                        rightMarginPercent.SetMinValue(0);
                        rightMarginPercent.SetMaxValue(50);
                        rightMarginPercent.SetDisplayName(Localizer.GetString("property.RightMarginPercent"));
                        arrayList1.Add(rightMarginPercent);
                    }
                }// end !isCompactMode

                if (currentSymbol != null)
                {
                    arrayList1.Add(new PropertyItem("symbol", currentSymbol.InstrumentDescription.Serialize(),
                        3, "property.hidden"));
                }
                if (currentSymbol != null)
                {
                    arrayList1.Add(new PropertyItem("MARKET_DEPTH_CHART_WIDTH", marketDepthChartWidth,
                        0, "property.hidden"));
                }
                if (currentAccount != null)
                {
                    var accoutpr = new PropertyItem("account", currentAccount.AccountLogin,
                        3, "property.hidden");
                    arrayList1.Add(accoutpr);
                }
                return arrayList1;
            }
            set { }
        }
    }
}
