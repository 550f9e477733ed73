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

                arrayList1.Add(new PropertyItem("property.BackGrounColor", HighlightColor.ToArgb(), 2, list) { SortIndex = 10 });

                arrayList1.Add(new PropertyItem("property.weakGrid",
                    new PenSettings(GridColor, BottomPadding, LevelSpacing)
                    {
                        ShowCheckBox = true,
                        visible = weakGridVisible
                    }, 187, list) { SortIndex = 0, _fltr__filterForeignValues = { "property.weakGridStep" } });

                var weakGridStep = new PropertyItem("property.weakGridStep", RowHeight, 0, list)
                { SortIndex = 1, Enabled = weakGridVisible, CompareValue = weakGridVisible };
                weakGridStep.MinValue = 1;
                arrayList1.Add(weakGridStep);

                arrayList1.Add(new PropertyItem("property.strongGrid",
                    new PenSettings(TextColor, LeftPadding, TopPadding)
                    {
                        ShowCheckBox = true,
                        visible = strongGridVisible
                    }, 187, list) { SortIndex = 2, _fltr__filterForeignValues = { "property.strongGridStep" } });

                var strongGridStep = new PropertyItem("property.strongGridStep", ColumnWidth, 0, list)
                { SortIndex = 3, Enabled = strongGridVisible, CompareValue = strongGridVisible };
                strongGridStep.MinValue = 1;
                arrayList1.Add(strongGridStep);

                arrayList1.Add(new PropertyItem("property.Autocenter", AutoCenter, 4, list)
                { SortIndex = 4, Tooltip = Charting.Localization2.Translate("property.Autocenter.Tooltip"), _fltr__filterForeignValues = { "property.AutocenterType" } });

                var comboVis = new List<ComboItem>();
                comboVis.Add(new ComboItem(Charting.Localization2.Translate("panel.scalper.autocenterType.center"), (int)ScalperAutocenterType.Center));
                comboVis.Add(new ComboItem(Charting.Localization2.Translate("panel.scalper.autocenterType.bid"), (int)ScalperAutocenterType.Bid));
                comboVis.Add(new ComboItem(Charting.Localization2.Translate("panel.scalper.autocenterType.ask"), (int)ScalperAutocenterType.Ask));

                arrayList1.Add(new PropertyItem("property.AutocenterType", (int)autocenterType, 185, list)
                { SortIndex = 5, DefaultValue = 0, ArgAsObject = comboVis.ToArray(), Enabled = AutoCenter });

                list = "property.Trading";

                arrayList1.Add(new PropertyItem("property.scalper.setup.comboCancelPopType", (int)PrimarySwitcher, 185, list)
                {
                    SortIndex = 0,
                    DefaultValue = 0,
                    ArgAsObject = new object[] {
                        new ComboItem(Charting.Localization2.Translate("property.scalper.setup.comboPopTypeItem.LIFO"), 0),
                        new ComboItem(Charting.Localization2.Translate("property.scalper.setup.comboPopTypeItem.FIFO"), 1)},
                    Tooltip = Charting.Localization2.Translate("property.scalper.setup.comboCancelPopType.tooltip")
                });
                arrayList1.Add(new PropertyItem("property.scalper.setup.comboReplacePopType", (int)SecondarySwitcher, 185, list)
                {
                    SortIndex = 1,
                    DefaultValue = 0,
                    ArgAsObject = new object[] {
                        new ComboItem(Charting.Localization2.Translate("property.scalper.setup.comboPopTypeItem.LIFO"), 0),
                        new ComboItem(Charting.Localization2.Translate("property.scalper.setup.comboPopTypeItem.FIFO"), 1)},
                    Tooltip = Charting.Localization2.Translate("property.scalper.setup.comboReplacePopType.tooltip")
                });


                if (isCompactMode)
                {
                    if (tradeDetailsUc != null)
                    {
                        var sepItemName = "#1#" + Charting.Localization2.Translate("property.SeparatorGroup.QuickTrading");

                        var p29 = new PropertyItem("property.OE_ShowBuyMarketSellMarket", tradeDetailsUc.IsAdvancedCommentVisible, 4, list);
                        p29.SortIndex = 0;
                        p29.ParentGroup = sepItemName;
                        arrayList1.Add(p29);

                        if (AdvancedOrderEntry.CanChangeCloseReverseOrder)
                        {
                            var p300 = new PropertyItem("property.OE_ShowSellBidBuyASk", tradeDetailsUc.IsLimitButtonVisible, 4, list);
                            p300.SortIndex = 1;
                            p300.ParentGroup = sepItemName;
                            arrayList1.Add(p300);

                            var pyyy = new PropertyItem("property.OE_AddBidAddAsk", tradeDetailsUc.IsMarketButtonVisible, 4, list);
                            pyyy.SortIndex = 2;
                            pyyy.ParentGroup = sepItemName;
                            arrayList1.Add(pyyy);
                        }

                        sepItemName = "#2#" + Charting.Localization2.Translate("property.SeparatorViewButtons");

                        if (!Localizer.IsHidden("panel.newOrderEntry.closePosButton"))
                        {
                            var p30 = new PropertyItem("OE_ClosePos", tradeDetailsUc.ClosePosButtonVisible, 4, list);
                            p30.Caption = Charting.Localization2.Translate("panel.newOrderEntry.closePosButton");
                            p30.SortIndex = 0;
                            p30.ParentGroup = sepItemName;
                            arrayList1.Add(p30);
                        }
                        if (!Localizer.IsHidden("panel.newOrderEntry.reversePosButton"))
                        {
                            var p31 = new PropertyItem("OE_ReversePos", tradeDetailsUc.ReversePosButtonVisible, 4, list);
                            p31.Caption = Charting.Localization2.Translate("panel.newOrderEntry.reversePosButton");
                            p31.SortIndex = 1;
                            p31.ParentGroup = sepItemName;
                            arrayList1.Add(p31);
                        }
                        if (!Localizer.IsHidden("panel.newOrderEntry.cancelBidsButton"))
                        {
                            var p32 = new PropertyItem("OE_CancelBids", tradeDetailsUc.CancelBidsButtonVisible, 4, list);
                            p32.Caption = Charting.Localization2.Translate("panel.newOrderEntry.cancelBidsButton");
                            p32.SortIndex = 2;
                            p32.ParentGroup = sepItemName;
                            arrayList1.Add(p32);
                        }
                        if (!Localizer.IsHidden("panel.newOrderEntry.cancelAsksButton"))
                        {
                            var p33 = new PropertyItem("OE_CancelAsks", tradeDetailsUc.CancelAsksButtonVisible, 4, list);
                            p33.Caption = Charting.Localization2.Translate("panel.newOrderEntry.cancelAsksButton");
                            p33.SortIndex = 3;
                            p33.ParentGroup = sepItemName;
                            arrayList1.Add(p33);
                        }
                        if (!Localizer.IsHidden("panel.newOrderEntry.cancelAllButton"))
                        {
                            var p34 = new PropertyItem("OE_CancelAll", tradeDetailsUc.CancelAllButtonVisible, 4, list);
                            p34.Caption = Charting.Localization2.Translate("panel.newOrderEntry.cancelAllButton");
                            p34.SortIndex = 4;
                            p34.ParentGroup = sepItemName;
                            arrayList1.Add(p34);
                        }
                    }
                }
                else
                {

                    arrayList1.Add(new PropertyItem("property.ScalperProductType", (int)productType, 185, Utils.ShowProductType ? list : "property.hidden")
                    {
                        SortIndex = 1,
                        DefaultValue = 0,
                        ArgAsObject = new object[] {
                        new ComboItem(Charting.Localization2.Translate("ScalperProductType.GeneralDefaults"), -1) }
                        .Concat(global::Charting.UserSession.Current.DCache.ProductTypes
                            .Select((j) => (object)new ComboItem(Charting.Localization2.Translate("ProductType." + j.ToString()), (int)j))).ToArray()
                    });
                    var limitPositionPr = new PropertyItem("property.LimitPosition", ((decimal)limitPosition).ToString(),
                        3, list)
                    { SortIndex = 2, Validator = MarketDepthPanel.ValidateDecimalProperty };
                    limitPositionPr.MinValue = 1;
                    limitPositionPr.Increment = 1;
                    limitPositionPr.DecimalPlaces = 0;
                    arrayList1.Add(limitPositionPr);
                    arrayList1.Add(new PropertyItem("property.CancewelroTofterClosePos", cancewelroTofterClosePos, 4, list)
                    { SortIndex = 3 });
                    arrayList1.Add(new PropertyItem("property.CancelOrdersBeforeOpenPos", cancelOrdersBeforeOpenPos, 4, list)
                    { SortIndex = 4 });

                    var contrSLName = stopLossAllowed && slTpAllowed ? list : "property.hidden";
                    var contrTPName = takeProfitAllowed && slTpAllowed ? list : "property.hidden";

                    arrayList1.Add(new PropertyItem("property.SL_Enabled", IsStopLossEnabled, 4, contrSLName)
                    { SortIndex = 6 });
                    arrayList1.Add(new PropertyItem("property.TP_Enabled", IsTakeProfitEnabled, 4, contrTPName)
                    { SortIndex = 7 });


                    var openOffsetMode = new List<OffsetModeView> { OffsetModeView.Points };

                    if (PriceCalculator.IsPercentOffsetSupported())
                    {
                        openOffsetMode.Add(OffsetModeView.Percent);
                    }

                    var comboOpenOffsetMode = openOffsetMode.Select(v => new ComboItem(Charting.Localization2.Translate("property.OffsetMode." + v.ToString()), (int)v)).ToList();

                    var openOffsetModepr = new PropertyItem("property.OffsetIn", (int)offsetMode, 185, list, comboOpenOffsetMode.ToArray())
                    {
                        SortIndex = 8
                        ,
                        Enabled = comboOpenOffsetMode.Count > 1
                        ,
                        _fltr__filterForeignValues = { "property.SL_VALUE", "property.TP_VALUE", "property.SL_VALUE_PERCENT", "property.TP_VALUE_PERCENT" },
                        EditorKind = EditorKind.RadioButtons

                    };
                    arrayList1.Add(openOffsetModepr);

                    var parSL = new PropertyItem("property.SL_VALUE", stopLossValue, 210, contrSLName)
                    {
                        CompareValue = new[]{ OffsetModeView.Points, OffsetModeView.Currency,  OffsetModeView.TicksFractionalForForex},
                        Enabled = offsetMode != OffsetModeView.Percent,
                        SortIndex = 9
                    };
                    parSL.Value = new Charting.PriceOffset(stopLossValue, Instrument?.PointSize ?? 0, Instrument == null ? OffsetModeView.Points : offsetMode);
                    arrayList1.Add(parSL);
                    var parTP = new PropertyItem("property.TP_VALUE", takeProfitValue, 210, contrTPName)
                    {
                        CompareValue = new[]{ OffsetModeView.Points, OffsetModeView.Currency,  OffsetModeView.TicksFractionalForForex},
                        Enabled = offsetMode != OffsetModeView.Percent,
                        SortIndex = 10
                    };
                    parTP.Value = new Charting.PriceOffset(takeProfitValue, Instrument?.PointSize ?? 0, Instrument == null ? OffsetModeView.Points : offsetMode);
                    arrayList1.Add(parTP);
                    var parSLPercent = new PropertyItem("property.SL_VALUE_PERCENT", stopLossPercent, 1, contrSLName)
                    {
                        CompareValue = new[] { OffsetModeView.Percent },
                        Enabled = offsetMode == OffsetModeView.Percent,
                        SortIndex = 9
                    };
                    parSLPercent.Caption = Charting.Localization2.Translate("property.SL_VALUE");
                    parSLPercent.DecimalPlaces = 2;
                    parSLPercent.Increment = 0.01;
                    parSLPercent.MinValue = 0.01;
                    arrayList1.Add(parSLPercent);
                    var parTPPercent = new PropertyItem("property.TP_VALUE_PERCENT", takeProfitPercent, 1, contrTPName)
                    {
                        CompareValue = new[] { OffsetModeView.Percent },
                        Enabled = offsetMode == OffsetModeView.Percent,
                        SortIndex = 10
                    };
                    parTPPercent.Caption = Charting.Localization2.Translate("property.TP_VALUE");
                    parTPPercent.DecimalPlaces = 2;
                    parTPPercent.Increment = 0.01;
                    parTPPercent.MinValue = 0.01;
                    arrayList1.Add(parTPPercent);


                    var parTrailingStop = new PropertyItem("property.TR_ST_Value", trailingStopValue, 210, contrSLName)
                    {
                        SortIndex = 11
                    };
                    parTrailingStop.Value = new Charting.PriceOffset(trailingStopValue, Instrument?.PointSize ?? 0, Instrument == null ? OffsetModeView.Points : offsetMode == OffsetModeView.Percent ? OffsetModeView.Points : offsetMode);
                    arrayList1.Add(parTrailingStop);


                }
                if (!isCompactMode)
                {
                    //
                    //working sizes
                    //
                    for (var i = 0; i < quantityModels.Length; i++)
                    {

                        valuegroup = "#" + i.ToString() + "#" + "property.WorkingQty" + (i + 1).ToString();

                        var workingQty = new PropertyItem("property.WorkingQty" + i.ToString(), ((decimal)quantityModels[i].Quantity).ToString(), 3, list)
                        {
                            SortIndex = 1,
                            ParentGroup = valuegroup,
                            Validator = MarketDepthPanel.ValidateNumericProperty
                        };
                        workingQty.MinValue = 0.01;
                        workingQty.Caption = Charting.Localization2.Translate("property.WorkingQty");
                        arrayList1.Add(workingQty);
                        var increaseQty = new PropertyItem("property.IncreaseQty" + i.ToString(), ((decimal)quantityModels[i].IncreaseQty).ToString(),
                            3, list)
                        {
                            SortIndex = 2,
                            ParentGroup = valuegroup,
                            Validator = MarketDepthPanel.ValidateNumericProperty
                        };
                        increaseQty.MinValue = 0.01;
                        increaseQty.Caption = Charting.Localization2.Translate("property.IncreaseQty");
                        arrayList1.Add(increaseQty);
                        var decreaseQty = new PropertyItem("property.DecreaseQty" + i.ToString(), ((decimal)quantityModels[i].DecreaseQty).ToString(),
                            3, list)
                        {
                            SortIndex = 3,
                            ParentGroup = valuegroup,
                            Validator = MarketDepthPanel.ValidateNumericProperty
                        };
                        decreaseQty.MinValue = 0.01;
                        decreaseQty.Caption = Charting.Localization2.Translate("property.DecreaseQty");
                        arrayList1.Add(decreaseQty);
                    }
                    var tradingModels = new List<ScalperTradingModel>() { openPositionModel.Clone(), closePositionModel.Clone(), increasePositionModel.Clone(), decreasePositionModel.Clone() };
                    var pr66 = new PropertyItem("ScalperTradingModel", tradingModels, 191, list)
                    {
                        ArgAsObject = new object[] { Instrument },
                        ParentGroup = valuegroup,
                        SortIndex = 66
                    };
                    arrayList1.Add(pr66);
                    //
                    //time and sales properties
                    //

                    list = "property.Time & Sales chart"; valuegroup = null;

                    arrayList1.Add(new PropertyItem("property.TicksMode", tickRenderer.ShowQuotes ? (int)TimeSalesMode.Quotes_Trades : (int)TimeSalesMode.Trades, 185, list)
                    {
                        SortIndex = 0,
                        ArgAsObject = new ComboItem[]
                        {
                            new ComboItem(Charting.Localization2.Translate("property.Mode.Trages & Quotes"), 1),
                            new ComboItem(Charting.Localization2.Translate("property.Mode.Trades"), 0),
                        }.ToArray(),
                        ParentGroup = valuegroup,
                        _fltr__filterForeignValues = new List<string> { "property.TicksMode.QuoteShift" }
                    });
                    var quoteShift = new PropertyItem("property.TicksMode.QuoteShift", tickRenderer.QuoteShift, 0, list)
                    {
                        SortIndex = 1,
                        Enabled = tickRenderer.ShowQuotes,
                        CompareValue = (int)TimeSalesMode.Quotes_Trades,
                        ParentGroup = valuegroup
                    };
                    quoteShift.MinValue = 1;
                    arrayList1.Add(quoteShift);

                    valuegroup = "#1#property.Filters";

                    var minShownSize = new PropertyItem("property.MinShownSize", Convert.ToDecimal(timeSalesRenderer.MinShownSize).ToString(), 3, list)
                    {
                        SortIndex = 1,
                        ParentGroup = valuegroup,
                        Validator = MarketDepthPanel.ValidateNumericProperty
                    };
                    minShownSize.MinValue = 0.00000001;
                    arrayList1.Add(minShownSize);
                    var monitoredSize = new PropertyItem("property.MonitoredSize", Convert.ToDecimal(timeSalesRenderer.MonitoredSize).ToString(), 3, list)
                    {
                        SortIndex = 2,
                        ParentGroup = valuegroup,
                        Validator = MarketDepthPanel.ValidateNumericProperty
                    };
                    monitoredSize.MinValue = 0.00000001;
                    arrayList1.Add(monitoredSize);
                    valuegroup = "#2#property.Appearence";
                    ColorPair p23 = new ColorPair(timeSalesRenderer.SellBackColor, timeSalesRenderer.SellTextColor);
                    arrayList1.Add(new PropertyItem("property.TradeAskColors", p23, 183, list)
                    {
                        SortIndex = 4,
                        ParentGroup = valuegroup
                    });
                    
                    p23 = new ColorPair(timeSalesRenderer.BuyBackColor, timeSalesRenderer.BuyTextColor);
                    arrayList1.Add(new PropertyItem("property.TradeBidColors", p23, 183, list)
                    {
                        SortIndex = 5,
                        ParentGroup = valuegroup
                    });
                    p23 = new ColorPair(timeSalesRenderer.SpreadBackColor, timeSalesRenderer.SpreadTextColor);
                    arrayList1.Add(new PropertyItem("property.TradeSpreadColors", p23, 183, list)
                    {
                        SortIndex = 6,
                        ParentGroup = valuegroup
                    });

                    arrayList1.Add(new PropertyItem("property.TickAskStyle", new PenSettings(tickRenderer.AskColor, 0, tickRenderer.AskLineWidth)
                    {
                        ShowCheckBox = false,
                        _convertForeignWhenChild = true
                    }, 187, list)
                    {
                        SortIndex = 7,
                        ParentGroup = valuegroup
                    });


                    arrayList1.Add(new PropertyItem("property.TickBidStyle", new PenSettings(tickRenderer.BidColor, 0, tickRenderer.BidLineWidth)
                    {
                        ShowCheckBox = false,
                        _convertForeignWhenChild = true
                    }, 187, list)
                    {
                        SortIndex = 8,
                        ParentGroup = valuegroup
                    });
                }


                //
                //MD properties
                //



                list = "property.Market depth"; valuegroup = "#0#property.LvL 2 view";

                var MDFont = new PropertyItem("panel.scalper.marketDepthChartRender.Font", scalperRenderer.TextFont.Size, 0, list);
                MDFont.MinValue = 6;
                MDFont.MaxValue = 32;
                MDFont.Increment = 1;
                MDFont.ParentGroup = valuegroup;
                MDFont.SortIndex = 0;
                arrayList1.Add(MDFont);

                var tickHeight = new PropertyItem("property.TickHeightPixel", scaleSettings.PixelsPerTick, 0, list)
                {
                    SortIndex = 2,
                    ParentGroup = valuegroup
                };
                tickHeight.MinValue = 1;
                arrayList1.Add(tickHeight);

                var VolumeColoringModePr = new PropertyItem("property.VolumeColoringMode", (int)scalperRenderer.VolumeColoring, 185, list)
                {
                    SortIndex = 3,
                    EditorKind = EditorKind.ComboBox,
                    _fltr__filterForeignValues = new List<string>(){
                    "panel.scalper.marketDepthChartRender.BestAsk", "panel.scalper.marketDepthChartRender.BestBid", "panel.scalper.marketDepthChartRender.Bids", "panel.scalper.marketDepthChartRender.Asks", "panel.scalper.marketDepthChartRender.CustomMaxVolumeSize"},
                    ArgAsObject = new ComboItem[]{
                        new ComboItem(Charting.Localization2.Translate("property.enum.VolumeColoringMode.RelativeVolume"), 0),
                        new ComboItem(Charting.Localization2.Translate("property.enum.VolumeColoringMode.RevativeCustomVolume"), 1),
                        new ComboItem(Charting.Localization2.Translate("property.enum.VolumeColoringMode.StepByMaxVolume"), 2),
                        new ComboItem(Charting.Localization2.Translate("property.enum.VolumeColoringMode.RelativeMaxVolume"), 3)}.ToArray()
                };

                VolumeColoringModePr.ParentGroup = valuegroup;
                arrayList1.Add(VolumeColoringModePr);

                var customMaxVolumeSize = new PropertyItem("panel.scalper.marketDepthChartRender.CustomMaxVolumeSize", (int)scalperRenderer.CustomMaxVolumeSize, 0, list)
                {
                    SortIndex = 4,
                    CompareValue = new int[] { 1, 3 },
                    Enabled = scalperRenderer.VolumeColoring == VolumeColoringMode.RelativeCustomVolume || scalperRenderer.VolumeColoring == VolumeColoringMode.RelativeMaxVolume,
                    ParentGroup = valuegroup
                };
                customMaxVolumeSize.MinValue = 1;
                arrayList1.Add(customMaxVolumeSize);

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.ShowSizeInLots", (int)scalperRenderer.SizeUnit, 185, list)
                {
                    SortIndex = 5,
                    DefaultValue = 0,
                    ArgAsObject = new object[] {
                        new ComboItem(Localizer.GetString(
                            "MDLotsMode.General", new string[] { Charting.AppContext.Instance.GetSettings().IsQuantityInLots?
                            Charting.Localization2.Translate("MDLotsMode.General.lots"):
                            Charting.Localization2.Translate("MDLotsMode.General.real size") }, null), 0),
                        new ComboItem(Charting.Localization2.Translate("MDLotsMode.RealSize"), 1),
                        new ComboItem(Charting.Localization2.Translate("MDLotsMode.Lots"), 2) },
                    ParentGroup = valuegroup
                });

                var roundSize = new PropertyItem("panel.scalper.marketDepthChartRender.RoundSizeWithPrecision", new RoundingSetting(scalperRenderer.RoundSize, (double)scalperRenderer.RoundSizeDigits), 186, list)
                {
                    SortIndex = 6,
                    ParentGroup = valuegroup
                };
                roundSize.MinValue = 0;
                roundSize.MaxValue = 10;
                roundSize.DecimalPlaces = 0;
                roundSize.Increment = 1;
                arrayList1.Add(roundSize);

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.ShowVerticalGrid", scalperRenderer.ShowGridLines, 4, list)
                {
                    ParentGroup = valuegroup,
                    SortIndex = 7
                });

                if (!isCompactMode)
                {
                    var highLightOrders = new PropertyItem("panel.scalper.marketDepthChartRender.HighLightOrders", new RoundingSetting(scalperRenderer.HighlightOrders, (double)scalperRenderer.HighlightOrdersThreshold), 186, list)
                    {
                        SortIndex = 8,
                        ParentGroup = valuegroup
                    };
                    highLightOrders.MinValue = 0;
                    highLightOrders.MaxValue = 10000;
                    highLightOrders.DecimalPlaces = 0;
                    highLightOrders.Increment = 1;
                    arrayList1.Add(highLightOrders);
                }// end if

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.ShowPricesInSpread", scalperRenderer.PricesInSpread, 4, list)
                {
                    SortIndex = 9,
                    ParentGroup = valuegroup
                });
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.CollapseSpread", scaleSettings.UseBidAskLimits, 4, list)
                {
                    SortIndex = 9,
                    ParentGroup = valuegroup
                });

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.ReverseSizeBar", scalperRenderer.ReverseSizeBar, 4, list)
                {
                    SortIndex = 10,
                    ParentGroup = valuegroup
                });

                if (!isCompactMode)
                {
                    valuegroup = "#1#property.Cumulative size";

                    arrayList1.Add(new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.Visible", Cumulative.Visible, 4, list)
                    {
                        SortIndex = 0,
                        _fltr__filterForeignValues = { "panel.scalper.increaseVolumeIndicatorRenderer.WidthPercent", "panel.scalper.increaseVolumeIndicatorRenderer.Asks", "panel.scalper.increaseVolumeIndicatorRenderer.Bids", "panel.scalper.increaseVolumeIndicatorRenderer.AskFullSumColor", "panel.scalper.increaseVolumeIndicatorRenderer.BidFullSumColor" },
                        ParentGroup = valuegroup
                    });

                    var widthPercent = new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.WidthPercent", Cumulative.WidthPercent, 0, list)
                    {
                        SortIndex = 1,
                        Enabled = Cumulative.Visible,
                        ParentGroup = valuegroup
                    };
                    widthPercent.MinValue = 0;
                    widthPercent.MaxValue = 100;
                    arrayList1.Add(widthPercent);

                    arrayList1.Add(new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.Asks", Cumulative.AskBackgroundColor.ToArgb(), 2, list)
                    {
                        SortIndex = 2,
                        Enabled = Cumulative.Visible,
                        ParentGroup = valuegroup
                    });

                    arrayList1.Add(new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.Bids", Cumulative.BidBackgroundColor.ToArgb(), 2, list)
                    {
                        SortIndex = 3,
                        Enabled = Cumulative.Visible,
                        ParentGroup = valuegroup
                    });

                    var p0s = new ColorPair(Cumulative.AskFullSumColor, Cumulative.AskTextColor);
                    arrayList1.Add(new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.AskFullSumColor", p0s, 183, list)
                    {
                        SortIndex = 4,
                        Enabled = Cumulative.Visible,
                        ParentGroup = valuegroup
                    });

                    var p0ss = new ColorPair(Cumulative.BidFullSumColor, Cumulative.BidTextColor);
                    arrayList1.Add(new PropertyItem("panel.scalper.increaseVolumeIndicatorRenderer.BidFullSumColor", p0ss, 183, list)
                    {
                        SortIndex = 5,
                        Enabled = Cumulative.Visible,
                        ParentGroup = valuegroup
                    });
                }

                valuegroup = "#2#property.Lvl 2 view";

                var pxf = new ColorPair(scalperRenderer.AskBackgroundColor, scalperRenderer.AskTextColor);
               
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.Asks", pxf, 183, list)
                {
                    SortIndex = 1,
                    CompareValue = new int[] { 1, 0 },
                    Enabled = !(scalperRenderer.VolumeColoring == VolumeColoringMode.RelativeMaxVolume || scalperRenderer.VolumeColoring == VolumeColoringMode.StepByMaxVolume),
                    ParentGroup = valuegroup
                });

                var p1s = new ColorPair(scalperRenderer.BidBackgroundColor, scalperRenderer.BidTextColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.Bids", p1s, 183, list)
                {
                    SortIndex = 2,
                    CompareValue = new int[] { 1, 0 },
                    Enabled = !(scalperRenderer.VolumeColoring == VolumeColoringMode.RelativeMaxVolume || scalperRenderer.VolumeColoring == VolumeColoringMode.StepByMaxVolume),
                    ParentGroup = valuegroup
                });

                var p2s = new ColorPair(scalperRenderer.SpreadBackgroundColor, scalperRenderer.SpreadTextColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.Spreads", p2s, 183, list)
                {
                    SortIndex = 5,
                    ParentGroup = valuegroup
                });

                var p3s = new ColorPair(scalperRenderer.BestAskBackgroundColor, scalperRenderer.BestAskTextColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.BestAsk", p3s, 183, list)
                {
                    SortIndex = 3,
                    CompareValue = new int[] { 1, 0 },
                    Enabled = !(scalperRenderer.VolumeColoring == VolumeColoringMode.RelativeMaxVolume || scalperRenderer.VolumeColoring == VolumeColoringMode.StepByMaxVolume),
                    ParentGroup = valuegroup
                });

                var p4s = new ColorPair(scalperRenderer.BestBidBackgroundColor, scalperRenderer.BestBidTextColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.BestBid", p4s, 183, list)
                {
                    SortIndex = 4,
                    CompareValue = new int[] { 1, 0 },
                    Enabled = !(scalperRenderer.VolumeColoring == VolumeColoringMode.RelativeMaxVolume || scalperRenderer.VolumeColoring == VolumeColoringMode.StepByMaxVolume),
                    ParentGroup = valuegroup
                });



                valuegroup = "#2#property.Additional";

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.Hover",
                    new PenSettings(scalperRenderer.HoverPenColor, scalperRenderer.HoverPenStyle, scalperRenderer.HoverPenWidth)
                    {
                        ShowCheckBox = false
                    }, 187, list)
                {
                    SortIndex = 10,
                    ParentGroup = valuegroup
                });

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.Grid", scalperRenderer.GridColor.ToArgb(), 2, list)
                {
                    SortIndex = 11,
                    ParentGroup = valuegroup
                });

                valuegroup = "#2#property.Coloring scheme";
                var p15 = new ColorPair(scalperRenderer.VolumeAskBackgroundColor, scalperRenderer.VolumeAskTextColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.VolumeAskTextColor", p15, 183, list)
                {
                    SortIndex = 4,
                    ParentGroup = valuegroup
                });

                var p16 = new ColorPair(scalperRenderer.VolumeBidBackgroundColor, scalperRenderer.VolumeBidTextColor);
                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.VolumeBidTextColor", p16, 183, list)
                {
                    SortIndex = 5,
                    ParentGroup = valuegroup
                });

                if (!isCompactMode)
                {
                    var p17 = new ColorPair(scalperRenderer.PlusOrderBackgroundColor, scalperRenderer.PlusOrderTextColor);
                    arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.PlusOrderTextColor", p17, 183, list)
                    {
                        SortIndex = 6,
                        ParentGroup = valuegroup
                    });

                    var p18 = new ColorPair(scalperRenderer.MinusOrderBackgroundColor, scalperRenderer.MinusOrderTextColor);
                    arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.MinusOrderTextColor", p18, 183, list)
                    {
                        SortIndex = 7,
                        ParentGroup = valuegroup
                    });
                }// end if

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.MaxVolumeAskBackgroundColor", scalperRenderer.MaxVolumeAskBackgroundColor.ToArgb(), 2, list)
                {
                    SortIndex = 8,
                    ParentGroup = valuegroup
                });

                arrayList1.Add(new PropertyItem("panel.scalper.marketDepthChartRender.MaxVolumeBidBackgroundColor", scalperRenderer.MaxVolumeBidBackgroundColor.ToArgb(), 2, list)
                {
                    SortIndex = 9,
                    ParentGroup = valuegroup
                });

                valuegroup = "#2#property.Trading";

                if (tradeDetailsUc != null)
                {
                    ArrayList tradeArr = tradeDetailsUc.Properties;
                    foreach (PropertyItem p48 in tradeArr)
                    {
                        if (p48.Group != "property.hidden")
                        {
                            p48.Group = list;
                        }
                           
                        p48.ParentGroup = valuegroup;
                    }
                    arrayList1.AddRange(tradeArr);
                }

                var pcmc0 = new PropertyItem("property.PositionPenStyle", new PenSettings(scalperRenderer.TradingLineColor, scalperRenderer.PositionLinePenStyle, scalperRenderer.PositionLinePenWidth)
                {
                    ShowCheckBox = true,
                    visible = scalperRenderer.PositionLineVisible,
                    _convertForeignOnChange = true
                }, 187, list)
                {
                    SortIndex = 10,
                    ParentGroup = valuegroup
                };
                arrayList1.Add(pcmc0);

                var pcmc1 = new PropertyItem("property.OrderPenStyle", new PenSettings(scalperRenderer.TradingLineColor, scalperRenderer.OrderLinePenStyle, scalperRenderer.OrderLinePenWidth)
                {
                    ShowCheckBox = true,
                    visible = scalperRenderer.OrderLineVisible,
                    _convertForeignOnChange = true
                }, 187, list)
                {
                    SortIndex = 10,
                    ParentGroup = valuegroup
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
                            SortIndex = i * 10,
                            _fltr__filterForeignValues = { "property.BarMaxVolume" + (i + 1).ToString(), "property.Symbol" + (i + 1).ToString() }
                        });

                        var red = impulseIndicators[i].DataSource != null ? impulseIndicators[i].DataSource.InstrumentDescription : null;
                        arrayList1.Add(new PropertyItem("property.Symbol" + (i + 1).ToString(), red, 55, list)
                        {
                            SortIndex = 1 + i * 10,
                            Enabled = impulseIndicators[i].Enabled,
                            CompareValue = true
                        });
                        var barMaxVolume = new PropertyItem("property.BarMaxVolume" + (i + 1).ToString(), impulseIndicators[i].MaxVolumeSize, 1, list)
                        {
                            SortIndex = 2 + i * 10,
                            Enabled = impulseIndicators[i].Enabled,
                            CompareValue = true
                        };
                        barMaxVolume.MinValue = 1;
                        barMaxVolume.Increment = 1;
                        barMaxVolume.DecimalPlaces = 0;
                        arrayList1.Add(barMaxVolume);
                    }

                    valuegroup = "#1#property.Appearence";
                    var impType = new PropertyItem("property.Mode", (int)impulseIndicators[0].mode, 185, list)
                    {
                        SortIndex = 40,
                        ParentGroup = valuegroup,
                        ArgAsObject = new ComboItem[]{
                            new ComboItem(Charting.Localization2.Translate("enum.ImpulseIndicatorType."+ImpulseIndicatorType.ByVolume.ToString()), 0),
                            new ComboItem(Charting.Localization2.Translate("enum.ImpulseIndicatorType."+ImpulseIndicatorType.ByAmount.ToString()), 1) }.ToArray()
                    };
                    arrayList1.Add(impType);

                    var timeInterval = new PropertyItem("property.TimeInterval, s", (int)impulseIndicators[0].timeInterval / 1000, 0, list)
                    {
                        SortIndex = 41,
                        ParentGroup = valuegroup
                    };
                    timeInterval.MinValue = 1;
                    arrayList1.Add(timeInterval);
                    var barHeight = new PropertyItem("property.BarHeight, %", impulseIndicators[0].BarHeight, 0, list)
                    {
                        SortIndex = 42,
                        ParentGroup = valuegroup
                    };
                    barHeight.MinValue = 1;
                    barHeight.MaxValue = 100;
                    arrayList1.Add(barHeight);

                    valuegroup = "#2#property.Colors";
                    arrayList1.Add(new PropertyItem("property.BuyBar", impulseIndicators[0].BuyBarColor.ToArgb(), 2, list)
                    {
                        SortIndex = 0,
                        ParentGroup = valuegroup
                    });
                    arrayList1.Add(new PropertyItem("property.BuyBarOverflow", impulseIndicators[0].BuyOverflowColor.ToArgb(), 2, list)
                    {
                        SortIndex = 1,
                        ParentGroup = valuegroup
                    });
                    arrayList1.Add(new PropertyItem("property.SellBar", impulseIndicators[0].SellBarColor.ToArgb(), 2, list)
                    {
                        SortIndex = 2,
                        ParentGroup = valuegroup
                    });
                    arrayList1.Add(new PropertyItem("property.SellBarOverflow", impulseIndicators[0].SellOverflowColor.ToArgb(), 2, list)
                    {
                        SortIndex = 3,
                        ParentGroup = valuegroup
                    });
                    //
                    // "property.Overlays"
                    //

                    list = "property.Overlay indicator";
                    for (int i = 0; i < overlayIndicators.Length; i++)
                    {
                        valuegroup = "#" + i.ToString() + "#" + "property.Overlay " + (i + 1).ToString();

                        var overlayVisible = new PropertyItem("property.OverlayVisible" + (i + 1).ToString(), overlayIndicators[i].Visible, 4, list)
                        {
                            SortIndex = i * 10,
                            _fltr__filterForeignValues = { "property.OverlaySymbol" + (i + 1).ToString(), "property.OverlayDataType" + (i + 1).ToString(), "property.OverlayStyle" + (i + 1).ToString() },
                            ParentGroup = valuegroup
                        };
                        overlayVisible.Caption = Charting.Localization2.Translate("panel.scalper.OverlayVisible");
                        arrayList1.Add(overlayVisible);

                        var obj = overlayIndicators[i].Instrument != null ? overlayIndicators[i].Instrument.InstrumentDescription : null;
                        var overlaySymbol = new PropertyItem("property.OverlaySymbol" + (i + 1).ToString(), obj, 55, list)
                        {
                            SortIndex = 1 + i * 10,
                            ParentGroup = valuegroup,
                            Enabled = overlayIndicators[i].Visible,
                            CompareValue = true
                        };
                        overlaySymbol.Caption = Charting.Localization2.Translate("panel.scalper.OverlaySymbol");
                        arrayList1.Add(overlaySymbol);

                        var overlayDataType = new PropertyItem("property.OverlayDataType" + (i + 1).ToString(), overlayIndicators[i].PriceSource, 185, list)
                        {
                            SortIndex = 2 + i * 10,
                            ArgAsObject = new ComboItem[]{
                                new ComboItem(Charting.Localization2.Translate("property.Bid"), 1),
                                new ComboItem(Charting.Localization2.Translate("property.Ask"), 1000),
                                new ComboItem(Charting.Localization2.Translate("property.Last"), 4)}.ToArray(),
                            ParentGroup = valuegroup,
                            Enabled = overlayIndicators[i].Visible,
                            CompareValue = true
                        };
                        overlayDataType.Caption = Charting.Localization2.Translate("panel.scalper.OverlayDataType");
                        arrayList1.Add(overlayDataType);

                        var overlayStyle = new PropertyItem("property.OverlayStyle" + (i + 1).ToString(), new PenSettings(overlayIndicators[i].OverlayColor, overlayIndicators[i].LineDash, overlayIndicators[i].LineWidth)
                        {
                            ShowCheckBox = false,
                            visible = true
                        }, 187, list)
                        {

                            SortIndex = 3 + i * 10,
                            ParentGroup = valuegroup,
                            Enabled = overlayIndicators[i].Visible,
                            CompareValue = true
                        };
                        overlayStyle.Caption = Charting.Localization2.Translate("panel.scalper.OverlayStyle");
                        arrayList1.Add(overlayStyle);

                    }

                    valuegroup = "#5#property.Overlays";

                    if (overlayIndicators.Length > 0)
                    {
                        var overlayShift = new PropertyItem("property.OverlayShift", overlayIndicators[0].Shift, 0, list)
                        {
                            SortIndex = 44,
                            ParentGroup = valuegroup
                        };
                        overlayShift.MinValue = 1;
                        overlayShift.MaxValue = 10;
                        overlayShift.Caption = Charting.Localization2.Translate("panel.scalper.OverlayShift");
                        arrayList1.Add(overlayShift);
                        var priceMarkerVisible = new PropertyItem("property.PriceMarkerVisible", overlayIndicators[0].PriceMarkerVisible, 4, list)
                        {
                            SortIndex = 45,
                            ParentGroup = valuegroup
                        };
                        priceMarkerVisible.Caption = Charting.Localization2.Translate("property.PriceMarkerVisible");
                        arrayList1.Add(priceMarkerVisible);
                        var rightMarginPercent = new PropertyItem("property.RightMarginPercent", overlayIndicators[0].RightMarginPercent, 0, list)
                        {
                            SortIndex = 46,
                            ParentGroup = valuegroup
                        };
                        rightMarginPercent.MinValue = 0;
                        rightMarginPercent.MaxValue = 50;
                        rightMarginPercent.Caption = Charting.Localization2.Translate("property.RightMarginPercent");
                        arrayList1.Add(rightMarginPercent);
                    }
                }// end !isCompactMode

                if (instrument != null)
                {
                    arrayList1.Add(new PropertyItem("symbol", instrument.InstrumentDescription.Serialize(),
                        3, "property.hidden"));
                }
                if (instrument != null)
                {
                    arrayList1.Add(new PropertyItem("MARKET_DEPTH_CHART_WIDTH", marketDepthChartWidth,
                        0, "property.hidden"));
                }
                if (account != null)
                {
                    var accoutpr = new PropertyItem("account", account.AccountLogin,
                        3, "property.hidden");
                    arrayList1.Add(accoutpr);
                }
                return arrayList1;
            }
            set { }
        }
    }
}
