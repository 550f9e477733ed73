/*
 * Copies a list of property items into the scalper control and everything it owns: its own colors
 * and grid, the order entry control, the stop-loss and take-profit settings, the quantity models,
 * the three renderers, and the impulse and overlay indicators. Each key is looked up on its own
 * with PropertyItem.Find. A key that is missing, or whose value has another runtime type, leaves
 * the current setting as it is, so a partial list changes only what it holds. Changes to impulse
 * indicators are gathered into one flag and cause a single volume reset. The method ends by
 * pushing colors to children, laying out and requesting a redraw, so all updates show in one
 * repaint.
 */
using com.TalnoNor.Trading.controls.element.Scalper;
using com.TalnoNor.Trading.util;
using Instruments2;
using Pricing;
using Resources;
using RoundingSetting = Charting.CheckedValue;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;

using PopUpType = Scalper.CancelPopType;
using PenSettings = ChartStyles.LineStyle;
using InstrumentInfo = Trading.Orders.IInstrument;
namespace Scalper
{
    using InstrumentCache = App.DataSource.InstrumentCache;
    public partial class ScalperControl : Control, IPreferencesTarget, IQuoteListener, IPropertyProvider, ISettingsHolder
    {
        /// <summary>
        /// Takes the settings list from a preferences dialog or a saved layout. Key order in the
        /// list does not matter, because every key is searched for by name. The order of the steps
        /// below does matter: the order entry flags are applied and refreshed before the list goes
        /// on to tradeDetailsUc.callBack, and the impulse reset runs after every impulse key that
        /// can set the change flag.
        /// </summary>
        public void callBack(ArrayList properties)
        {
            // Declared here but first assigned just before the impulse indicator loop. It tracks
            // only impulse indicator changes that call for a volume reset, not changes to any
            // other setting.
            bool isChanged;
            // Keys must match exactly, spelling included, or Find gives null and the setting is
            // skipped. flag2 is reused for every lookup, so each block must test it again before
            // use.
            var flag2 = PropertyItem.Find(properties, "property.BackGrounColor");
            if (flag2 != null)
            {
                object obj3 = flag2.Value;
                // Only a boxed int is accepted, and Color.FromArgb reads it as a packed ARGB
                // value. For example, unchecked((int)0xFFFF0000) gives opaque red, while a Color
                // or a string under this key is ignored.
                if (obj3 is int)
                {
                    this.HighlightColor = Color.FromArgb((int)obj3);
                }
            }
            flag2 = PropertyItem.Find(properties, "property.weakGrid");
            if (flag2 != null)
            {
                var bckg = flag2.Value;
                // A single line style fills four separate control settings: line color, width,
                // dash style and visibility. A value of any other type is dropped without error.
                if (bckg is PenSettings s)
                {
                    this.GridColor = s.lineColor;
                    this.LevelSpacing = s.width;
                    this.BottomPadding = s.dashStyle;
                    this.weakGridVisible = s.visible;
                }
            }
            flag2 = PropertyItem.Find(properties, "property.strongGrid");
            if (flag2 != null)
            {
                var bckg = flag2.Value;
                // This has the same four-way split as the weak grid, but it fills a different set
                // of control properties.
                if (bckg is PenSettings s)
                {
                    this.TextColor = s.lineColor;
                    this.TopPadding = s.width;
                    this.LeftPadding = s.dashStyle;
                    this.strongGridVisible = s.visible;
                }
            }
            flag2 = PropertyItem.Find(properties, "property.weakGridStep");
            if (flag2 != null)
            {
                // The grid step keys accept only boxed ints. A value stored as long or string
                // leaves RowHeight, or ColumnWidth below, unchanged.
                object obj3 = flag2.Value;
                if (obj3 is int)
                {
                    this.RowHeight = (int)obj3;
                }
            }
            flag2 = PropertyItem.Find(properties, "property.strongGridStep");
            if (flag2 != null)
            {
                object obj3 = flag2.Value;
                if (obj3 is int)
                {
                    this.ColumnWidth = (int)obj3;
                }
            }
            flag2 = PropertyItem.Find(properties, "property.Autocenter");
            if (flag2 != null)
            {
                object obj3 = flag2.Value;
                if (obj3 is bool)
                {
                    this.AutoCenter = (bool)obj3;
                }
            }
            flag2 = PropertyItem.Find(properties, "property.AutocenterType");
            if (flag2 != null)
            {
                // The int is cast to the enum with no range check, so an int that matches no named
                // member is stored as it is.
                object obj3 = flag2.Value;
                if (obj3 is int)
                {
                    this.AutocenterType = (AutocenterType)(int)obj3;
                }
            }

            // Order-entry flags are applied only when order entry is shown and the order entry
            // exists. Otherwise these keys are ignored until the next callback.
            if (this.showOrderEntry && this.tradeDetailsUc != null)
            {
                if (this.tradeDetailsUc != null)
                {
                    // Unlike the keys read through Find, these three properties are assigned every
                    // time this block runs, with true passed to GetValue. The result is unboxed to
                    // bool, so a stored value of another type throws InvalidCastException here.
                    this.tradeDetailsUc.IsAdvancedCommentVisible = (bool)PropertyItem.GetValue(properties, "property.OE_ShowBuyMarketSellMarket", true);
                }
                if (this.tradeDetailsUc != null)
                {
                    this.tradeDetailsUc.IsLimitButtonVisible = (bool)PropertyItem.GetValue(properties, "property.OE_ShowSellBidBuyASk", true);
                }
                if (this.tradeDetailsUc != null)
                {
                    this.tradeDetailsUc.IsMarketButtonVisible = (bool)PropertyItem.GetValue(properties, "property.OE_AddBidAddAsk", true);
                }

                // These five keys have no "property." prefix. They are checked for a non-null
                // value but not for its type, so a non-bool value throws when it is unboxed.
                flag2 = PropertyItem.Find(properties, "OE_ClosePos");
                if (this.tradeDetailsUc != null && flag2 != null && flag2.Value != null)
                {
                    this.tradeDetailsUc.ClosePosButtonVisible = (bool)flag2.Value;
                }

                flag2 = PropertyItem.Find(properties, "OE_ReversePos");
                if (this.tradeDetailsUc != null && flag2 != null && flag2.Value != null)
                {
                    this.tradeDetailsUc.ReversePosButtonVisible = (bool)flag2.Value;
                }

                flag2 = PropertyItem.Find(properties, "OE_CancelBids");
                if (this.tradeDetailsUc != null && flag2 != null && flag2.Value != null)
                {
                    this.tradeDetailsUc.CancelBidsButtonVisible = (bool)flag2.Value;
                }

                flag2 = PropertyItem.Find(properties, "OE_CancelAsks");
                if (this.tradeDetailsUc != null && flag2 != null && (flag2.Value != null))
                {
                    this.tradeDetailsUc.CancelAsksButtonVisible = (bool)flag2.Value;
                }

                flag2 = PropertyItem.Find(properties, "OE_CancelAll");
                if (this.tradeDetailsUc != null && flag2 != null && (flag2.Value != null))
                {
                    this.tradeDetailsUc.CancelAllButtonVisible = (bool)flag2.Value;
                }

                // Runs once after all the order entry flags are set, so the order entry refreshes
                // its buttons in one pass instead of once per flag.
                this.tradeDetailsUc.UpdateControls();
            }

            flag2 = PropertyItem.Find(properties, "property.scalper.setup.comboCancelPopType");
            if (flag2 != null)
            {
                // Both pop-up switchers use the same enum type. Each int is cast without a range
                // check, as with AutocenterType.
                object obj3 = flag2.Value;
                if (obj3 is int)
                {
                    this.PrimarySwitcher = (PopUpType)(int)obj3;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.scalper.setup.comboReplacePopType");
            if (flag2 != null)
            {
                object obj3 = flag2.Value;
                if (obj3 is int)
                {
                    this.SecondarySwitcher = (PopUpType)(int)obj3;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.ScalperProductType");
            if (flag2 != null)
            {
                object obj3 = flag2.Value;
                if (obj3 is int)
                {
                    // The product type is cast from an int without validation. The order entry and
                    // other settings in this list do not wait for it.
                    this.ScalperProductType = (ScalperProductType)(int)obj3;
                }
            }
            flag2 = PropertyItem.Find(properties, "property.LimitPosition");
            if (flag2 != null)
            {
                object obj3 = flag2.Value;
                // The close-position volume is stored as text and parsed with Utils.ParseLongHard.
                // Only string values reach the parser; a boxed number under this key is ignored.
                if (obj3 is string)
                {
                    this.ClosePositionVolume = Utils.ParseLongHard((string)obj3);
                }
            }

            // The key and the property keep their names as written. Only a bool value is applied.
            flag2 = PropertyItem.Find(properties, "property.CancewelroTofterClosePos");
            if (flag2 != null)
            {
                object obj3 = flag2.Value;
                if (obj3 is bool)
                {
                    this.CancewelroTofterClosing = (bool)obj3;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.CancelOrdersBeforeOpenPos");
            if (flag2 != null)
            {
                object obj3 = flag2.Value;
                if (obj3 is bool)
                {
                    this.CancelOrderBeforeOpening = (bool)obj3;
                }
            }

            // Any non-null value is unboxed to bool, so a value of another type throws here rather
            // than being skipped as in the blocks above.
            flag2 = PropertyItem.Find(properties, "property.SL_Enabled");
            if (flag2 != null && flag2.Value != null)
            {
                this.IsStopLossEnabled = (bool)flag2.Value;
            }

            flag2 = PropertyItem.Find(properties, "property.OffsetIn");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int i)
                {
                    // One OffsetIn value drives both the stop-loss mode and the take-profit mode,
                    // so they cannot be given different modes through this list.
                    OffsetModeView f = (OffsetModeView)i;
                    // TICKS applies only to forex. For other instruments it is replaced with
                    // POINTS, so TICKS is never stored for them. For example, a saved TICKS on a
                    // non-forex instrument becomes POINTS. (Forex: the scalper's instrument is of the
                    // FOREX type.)
                    bool isForex = this.Instrument != null && this.Instrument.InstrType == InstrumentTypeEnum.FOREX;
                    this.StopLossMode = this.TakeProfitMode = (!isForex && f == OffsetModeView.Ticks) ? OffsetModeView.Points : f;
                }
            }

            // The stop-loss offset is read from the PriceOffset's Ticks and kept apart from the
            // percent value below. Both are stored, and which one is used is up to the mode set
            // above.
            flag2 = PropertyItem.Find(properties, "property.SL_VALUE");
            if (flag2 != null && flag2.Value != null)
            {
                // The value must be a PriceOffset. Any other non-null type throws
                // InvalidCastException at this cast.
                this.StopLossValue = Convert.ToDouble(((Charting.PriceOffset)flag2.Value).Ticks);
            }

            flag2 = PropertyItem.Find(properties, "property.SL_VALUE_PERCENT");
            if (flag2 != null)
            {
                var check = flag2.Value;
                // Only a boxed double is accepted. For example, a percent saved as the int 5 is
                // ignored, while 5.0 is applied.
                if (check is double d)
                {
                    this.StopLossValuePercent = d;
                }
            }
            flag2 = PropertyItem.Find(properties, "property.TP_Enabled");
            if (flag2 != null && flag2.Value != null)
            {
                this.IsTakeProfitEnabled = (bool)flag2.Value;
            }

            flag2 = PropertyItem.Find(properties, "property.TP_VALUE");
            if (flag2 != null && flag2.Value != null)
            {
                // The take-profit offset follows the same rule as the stop-loss offset: any
                // non-null value must be a PriceOffset, and its Ticks are stored as a double.
                this.TakeProfitValue = Convert.ToDouble(((Charting.PriceOffset)flag2.Value).Ticks);
            }

            flag2 = PropertyItem.Find(properties, "property.TP_VALUE_PERCENT");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is double d)
                {
                    this.TakeProfitValuePercent = d;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.TR_ST_Value");
            if (flag2 != null && flag2.Value != null)
            {
                // The trailing-stop offset is read the same way, from a PriceOffset's Ticks. It
                // has no percent or enabled key in this list.
                this.TrialingStop = Convert.ToDouble(((Charting.PriceOffset)flag2.Value).Ticks);
            }

            // Quantity keys carry a zero-based suffix, so quantityModels[0] reads
            // property.WorkingQty0. Keys with a suffix at or beyond the array length are never
            // looked up. A model whose keys are missing keeps its quantities.
            for (int i = 0; i < this.quantityModels.Length; i++)
            {
                flag2 = PropertyItem.Find(properties, "property.WorkingQty" + i);
                if (flag2 != null)
                {
                    var check = flag2.Value;
                    if (check is string s)
                    {
                        this.quantityModels[i].Quantity = Utils.ParseNumber((string)s);
                    }
                }

                flag2 = PropertyItem.Find(properties, "property.IncreaseQty" + i);
                if (flag2 != null)
                {
                    var check = flag2.Value;
                    if (check is string s)
                    {
                        // The increase and decrease steps are parsed from strings with
                        // Utils.ParseNumber, the same parser used for the working quantity.
                        this.quantityModels[i].IncreaseQty = Utils.ParseNumber(s);
                    }
                }

                flag2 = PropertyItem.Find(properties, "property.DecreaseQty" + i);
                if (flag2 != null)
                {
                    var check = flag2.Value;
                    if (check is string s)
                    {
                        this.quantityModels[i].DecreaseQty = Utils.ParseNumber(s);
                    }
                }
            }

            // This key has no "property." prefix. The list is read by fixed position: 0 open, 1
            // close, 2 increase, 3 decrease.
            flag2 = PropertyItem.Find(properties, "ScalperTradingModel");
            if (flag2 != null)
            {
                var check1 = flag2.Value;
                if (check1 is List<ScalperTradingModel> smm)
                {
                    // A list with fewer than four entries throws ArgumentOutOfRangeException
                    // partway through. For example, two entries set the open and close models and
                    // then fail at smm[2].
                    this.openPositionModel = smm[0];
                    this.closePositionModel = smm[1];
                    this.increasePositionModel = smm[2];
                    this.decreasePositionModel = smm[3];
                }
            }

            flag2 = PropertyItem.Find(properties, "property.TicksMode");
            if (flag2 != null)
            {
                // Any value is passed to Convert.ToInt32. Only 1 shows quotes, and every other
                // number hides them. A null value converts to 0 and hides them. A non-numeric
                // string throws FormatException.
                this.tickRenderer.ShowQuotes = (Convert.ToInt32(flag2.Value) == 1);
            }

            flag2 = PropertyItem.Find(properties, "property.TicksMode.QuoteShift");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int i)
                {
                    // The quote shift is applied only when it is a boxed int.
                    this.tickRenderer.QuoteShift = i;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.MinShownSize");
            if (flag2 != null)
            {
                // The value is turned to text and parsed whatever its type, then narrowed to int.
                // A null Value throws NullReferenceException at ToString.
                this.timeSalesRenderer.MinShownSize = (int)Utils.ParseLongHard((flag2.Value).ToString());
            }

            flag2 = PropertyItem.Find(properties, "property.MonitoredSize");
            if (flag2 != null)
            {
                this.timeSalesRenderer.MonitoredSize = (int)Utils.ParseLongHard((flag2.Value).ToString());
            }

            // For the time and sales trade colors, FirstColor is the background and SecondColor is
            // the text. The ask and spread pairs below follow the same order.
            flag2 = PropertyItem.Find(properties, "property.TradeBidColors");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.timeSalesRenderer.BuyBackColor = c.FirstColor;
                    this.timeSalesRenderer.BuyTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.TradeAskColors");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.timeSalesRenderer.SellBackColor = c.FirstColor;
                    this.timeSalesRenderer.SellTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.TradeSpreadColors");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.timeSalesRenderer.SpreadBackColor = c.FirstColor;
                    this.timeSalesRenderer.SpreadTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.TickBidStyle");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is PenSettings p)
                {
                    this.tickRenderer.BidColor = p.lineColor;
                    // Only color and width are taken from the line style. Its dash style and
                    // visibility are not used for tick lines.
                    this.tickRenderer.BidLineWidth = p.width;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.TickAskStyle");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is PenSettings p)
                {
                    this.tickRenderer.AskColor = p.lineColor;
                    this.tickRenderer.AskLineWidth = p.width;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.Font");
            // A new Font is built only when the int size differs from the current size. It keeps
            // the current font family, so repeated callbacks with the same size do not allocate a
            // new font.
            if (flag2 != null && flag2.Value is int && (int)flag2.Value != this.scalperRenderer.TextFont.Size)
            {
                this.scalperRenderer.TextFont = new System.Drawing.Font(this.scalperRenderer.TextFont.FontFamily, (float)(int)flag2.Value);
            }

            flag2 = PropertyItem.Find(properties, "property.TickHeightPixel");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int i)
                {
                    // The pixel height of one tick goes into scaleSettings, which is shared scale
                    // state, not into a renderer.
                    this.scaleSettings.PixelsPerTick = i;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.VolumeColoringMode");
            // Both int and string values are accepted. Convert.ToInt32 turns "2" into 2 before the
            // enum cast, and a non-numeric string throws FormatException.
            if (flag2 != null && (flag2.Value is int || flag2.Value is string))
            {
                this.scalperRenderer.VolumeColoring = (VolumeColoringMode)((int)Convert.ToInt32(flag2.Value));
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.CustomMaxVolumeSize");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int i)
                {
                    this.scalperRenderer.CustomMaxVolumeSize = i;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.ShowVerticalGrid");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is bool b)
                {
                    this.scalperRenderer.ShowGridLines = b;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.ShowSizeInLots");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int i)
                {
                    // The int is cast straight to Positions.LotsMode with no range check.
                    this.scalperRenderer.SizeUnit = (Positions.LotsMode)i;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.RoundSizeWithPrecision");
            if (flag2 != null)
            {
                var check = flag2.Value;
                // RoundingSetting is the alias for Charting.CheckedValue. IsChecked turns rounding
                // on, and Amount, cast to int, gives the number of digits. The same type is reused
                // below for order highlighting, where Amount is the threshold.
                if (check is RoundingSetting v)
                {
                    this.scalperRenderer.RoundSize = v.IsChecked;
                    this.scalperRenderer.RoundSizeDigits = (int)v.Amount;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.HighLightOrders");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is RoundingSetting v)
                {
                    this.scalperRenderer.HighlightOrders = v.IsChecked;
                    this.scalperRenderer.HighlightOrdersThreshold = (int)v.Amount;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.ShowPricesInSpread");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is bool b)
                {
                    this.scalperRenderer.PricesInSpread = b;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.CollapseSpread");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is bool collapsespread)
                {
                    // The collapse-spread flag is stored in scaleSettings.UseBidAskLimits, not in
                    // the renderer, so it affects price scaling.
                    this.scaleSettings.UseBidAskLimits = collapsespread;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.ReverseSizeBar");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is bool b)
                {
                    this.scalperRenderer.ReverseSizeBar = b;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.increaseVolumeIndicatorRenderer.Visible");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is bool b)
                {
                    // These keys configure the Cumulative indicator: its visibility, its width as
                    // a percent, and its colors from packed ints or pairs.
                    this.Cumulative.Visible = b;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.increaseVolumeIndicatorRenderer.WidthPercent");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int i)
                {
                    this.Cumulative.WidthPercent = i;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.increaseVolumeIndicatorRenderer.Asks");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int argb)
                {
                    this.Cumulative.BidBackgroundColor = Color.FromArgb((int)argb);
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.increaseVolumeIndicatorRenderer.Bids");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int argb)
                {
                    this.Cumulative.AskBackgroundColor = Color.FromArgb((int)argb);
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.increaseVolumeIndicatorRenderer.AskFullSumColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.Cumulative.BidFullSumColor = c.FirstColor;
                    this.Cumulative.BidTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.increaseVolumeIndicatorRenderer.BidFullSumColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.Cumulative.AskFullSumColor = c.FirstColor;
                    this.Cumulative.AskTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.Asks");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    // For the market depth pairs, FirstColor is the background and SecondColor is
                    // the text. This holds for Asks, Bids, BestAsk, BestBid and Spreads.
                    this.scalperRenderer.AskBackgroundColor = c.FirstColor;
                    this.scalperRenderer.AskTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.Bids");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.scalperRenderer.BidBackgroundColor = c.FirstColor;
                    this.scalperRenderer.BidTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.BestAsk");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.scalperRenderer.BestAskBackgroundColor = c.FirstColor;
                    this.scalperRenderer.BestAskTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.BestBid");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.scalperRenderer.BestBidBackgroundColor = c.FirstColor;
                    this.scalperRenderer.BestBidTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.Spreads");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.scalperRenderer.SpreadBackgroundColor = c.FirstColor;
                    this.scalperRenderer.SpreadTextColor = c.SecondColor;
                }
            }

            // The bare renderer key, with no suffix, carries the hover pen: its color, width and
            // dash style. Its visibility flag is not read.
            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is PenSettings p)
                {
                    this.scalperRenderer.HoverPenColor = p.lineColor;
                    this.scalperRenderer.HoverPenWidth = p.width;
                    this.scalperRenderer.HoverPenStyle = p.dashStyle;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.Grid");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int icolor)
                {
                    // The grid color arrives as a packed ARGB int, not as a pair or a line style.
                    this.scalperRenderer.GridColor = System.Drawing.Color.FromArgb((int)icolor);
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.VolumeAskTextColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    // Here FirstColor goes to the text and SecondColor to the background, which is
                    // the reverse of the depth pairs above. Keep this order when adding similar
                    // keys, or saved colors will swap.
                    this.scalperRenderer.VolumeAskTextColor = c.FirstColor;
                    this.scalperRenderer.VolumeAskBackgroundColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.VolumeBidTextColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.scalperRenderer.VolumeBidTextColor = c.FirstColor;
                    this.scalperRenderer.VolumeBidBackgroundColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.PlusOrderTextColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    // The plus and minus order pairs go back to background-first order.
                    this.scalperRenderer.PlusOrderBackgroundColor = c.FirstColor;
                    this.scalperRenderer.PlusOrderTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.MinusOrderTextColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.scalperRenderer.MinusOrderBackgroundColor = c.FirstColor;
                    this.scalperRenderer.MinusOrderTextColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.MaxVolumeAskBackgroundColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int icolor)
                {
                    this.scalperRenderer.MaxVolumeAskBackgroundColor = Color.FromArgb((int)icolor);
                }
            }

            flag2 = PropertyItem.Find(properties, "panel.scalper.marketDepthChartRender.MaxVolumeBidBackgroundColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int icolor)
                {
                    this.scalperRenderer.MaxVolumeBidBackgroundColor = Color.FromArgb((int)icolor);
                }
            }

            flag2 = PropertyItem.Find(properties, "property.BuyColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    // Each pair fills two control-level color properties in the order written.
                    // FirstColor and SecondColor go to the properties named on the two lines.
                    this.AskColor = c.FirstColor;
                    this.BidColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.SellColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.PositionColor = c.FirstColor;
                    this.LastTradeColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.ProfitColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.SellOrderColor = c.FirstColor;
                    this.BuyOrderColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.LossColor");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is ColorPair c)
                {
                    this.TargetColor = c.FirstColor;
                    this.StopColor = c.SecondColor;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.PositionPenStyle");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is PenSettings p)
                {
                    // From position and order pens the renderer takes visibility, width and dash
                    // style, but not color. Line color comes from the separate color keys.
                    this.scalperRenderer.PositionLineVisible = p.visible;
                    this.scalperRenderer.PositionLinePenWidth = p.width;
                    this.scalperRenderer.PositionLinePenStyle = p.dashStyle;
                }
            }

            flag2 = PropertyItem.Find(properties, "property.OrderPenStyle");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is PenSettings p)
                {
                    this.scalperRenderer.OrderLineVisible = p.visible;
                    this.scalperRenderer.OrderLinePenWidth = p.width;
                    this.scalperRenderer.OrderLinePenStyle = p.dashStyle;
                }
            }

            // The whole list is forwarded whenever the order entry exists, even if showOrderEntry
            // is false. So the order entry can read its own keys even when the flag block above
            // was skipped.
            if (tradeDetailsUc != null)
            {
                tradeDetailsUc.callBack(properties);
            }

            // From here isChanged gathers only changes that make stored impulse volumes stale:
            // data source, max volume, mode and time interval.
            isChanged = false;
            // Impulse keys use a one-based suffix, so ImpulseIndicators[0] reads
            // property.SymbolEnabled1. This differs from the zero-based quantity keys.
            for (int index = 0; index < this.ImpulseIndicators.Length; index++)
            {
                flag2 = PropertyItem.Find(properties, "property.SymbolEnabled" + (index + 1));
                if (flag2 != null)
                {
                    var check = flag2.Value;
                    if (check is bool)
                    {
                        this.ImpulseIndicators[index].Enabled = (bool)check;
                    }
                }

                flag2 = PropertyItem.Find(properties, "property.Symbol" + (index + 1));
                if (flag2 != null)
                {
                    var check = flag2.Value;
                    if (check is InstrumentDescription desc)
                    {
                        // The session's instrument cache is cast to InstrumentCache, and a cache
                        // of another type throws. Only a different object counts as a change. If
                        // the lookup yields null while a source is set, null is assigned and
                        // counted as a change.
                        InstrumentInfo instrument = ((InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache()).FindInstrument(desc);
                        if (!object.ReferenceEquals(instrument, this.ImpulseIndicators[index].DataSource))
                        {
                            this.ImpulseIndicators[index].DataSource = instrument;
                            isChanged = true;
                        }
                    }
                }

                flag2 = PropertyItem.Find(properties, "property.BarMaxVolume" + (index + 1));
                if (flag2 != null)
                {
                    var check = flag2.Value;
                    if (check is double)
                    {
                        // The comparison runs before the assignment so that only a real change
                        // sets the flag. For example, 500 to 500 leaves isChanged false, while 500
                        // to 800 sets it.
                        isChanged |= (this.ImpulseIndicators[index].MaxVolumeSize != (double)check);
                        this.ImpulseIndicators[index].MaxVolumeSize = (double)check;
                    }
                }
            }

            flag2 = PropertyItem.Find(properties, "property.Mode");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int)
                {
                    foreach (ImpulseIndicator panel in this.ImpulseIndicators)
                    {
                        // One mode is applied to every impulse panel. A change on any panel marks
                        // the set as changed.
                        isChanged |= (panel.mode != (ImpulseIndicatorType)((int)check));
                        panel.mode = (ImpulseIndicatorType)((int)check);
                    }
                }
            }

            flag2 = PropertyItem.Find(properties, "property.TimeInterval, s");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int)
                {
                    foreach (ImpulseIndicator panel in this.ImpulseIndicators)
                    {
                        // The key's value is multiplied by 1000 before it is compared and stored.
                        // For example, 5 is stored as 5000, and a panel already at 5000 does not
                        // set the flag.
                        isChanged |= (panel.timeInterval != ((int)check * 1000));
                        panel.timeInterval = (int)check * 1000;
                    }
                }
            }

            flag2 = PropertyItem.Find(properties, "property.BarHeight, %");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int)
                {
                    foreach (ImpulseIndicator panel in this.ImpulseIndicators)
                    {
                        // Bar height affects only drawing, so it does not set isChanged and does
                        // not cause a reset.
                        panel.BarHeight = (int)check;
                    }
                }
            }

            if (isChanged)
            {
                // The server time is read once, so every panel resets against the same timestamp.
                // The reset runs only after all the change-tracking keys are read, so several
                // changes cause one reset.
                long timer2 = Utils.ServerUtcTime.Ticks;
                foreach (ImpulseIndicator panel in this.ImpulseIndicators)
                {
                    panel.ResetVolumes(timer2);
                }
            }

            flag2 = PropertyItem.Find(properties, "property.BuyBar");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int)
                {
                    foreach (ImpulseIndicator panel in this.ImpulseIndicators)
                    {
                        // The bar and overflow colors that follow come after the reset and do not
                        // affect it. Each one is applied to every panel from a single packed ARGB
                        // int.
                        panel.BuyBarColor = Color.FromArgb((int)check);
                    }
                }
            }

            flag2 = PropertyItem.Find(properties, "property.BuyBarOverflow");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int)
                {
                    foreach (ImpulseIndicator panel in this.ImpulseIndicators)
                    {
                        panel.BuyOverflowColor = Color.FromArgb((int)check);
                    }
                }
            }

            flag2 = PropertyItem.Find(properties, "property.SellBar");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int)
                {
                    foreach (ImpulseIndicator panel in this.ImpulseIndicators)
                    {
                        panel.SellBarColor = Color.FromArgb((int)check);
                    }
                }
            }

            flag2 = PropertyItem.Find(properties, "property.SellBarOverflow");
            if (flag2 != null)
            {
                var check = flag2.Value;
                if (check is int)
                {
                    foreach (ImpulseIndicator panel in this.ImpulseIndicators)
                    {
                        panel.SellOverflowColor = Color.FromArgb((int)check);
                    }
                }
            }

            // Overlay keys also use a one-based suffix. Unlike the impulse indicators, the overlay
            // instrument is assigned every time the key is present, without comparison or reset.
            for (int index = 0; index < this.overlayIndicators.Length; index++)
            {
                flag2 = PropertyItem.Find(properties, "property.OverlayVisible" + (index + 1));
                if (flag2 != null)
                {
                    var check = flag2.Value;
                    if (check is bool)
                    {
                        this.overlayIndicators[index].Visible = (bool)check;
                    }
                }

                flag2 = PropertyItem.Find(properties, "property.OverlaySymbol" + (index + 1));
                if (flag2 != null)
                {
                    var check = flag2.Value;
                    if (check is InstrumentDescription desc)
                    {
                        var tmp = (InstrumentCache)global::Charting.UserSession.Current.GetInstrumentCache();
                        this.overlayIndicators[index].Instrument = tmp.FindInstrument(desc);
                    }
                }

                flag2 = PropertyItem.Find(properties, "property.OverlayDataType" + (index + 1));
                if (flag2 != null)
                {
                    var tmp = flag2.Value;
                    if (tmp is int || tmp is string)
                    {
                        // Both int and string values are accepted here too. A string must be
                        // numeric, or Convert.ToInt32 throws FormatException.
                        this.overlayIndicators[index].PriceSource = Convert.ToInt32(tmp);
                    }
                }

                flag2 = PropertyItem.Find(properties, "property.OverlayStyle" + (index + 1));
                if (flag2 != null)
                {
                    var tmp = flag2.Value;

                    // From the overlay line style, color, width and dash style are taken.
                    // Visibility comes from the separate OverlayVisible key.
                    if (tmp is PenSettings style1)
                    {
                        this.overlayIndicators[index].OverlayColor = style1.lineColor;
                        this.overlayIndicators[index].LineWidth = style1.width;
                        this.overlayIndicators[index].LineDash = style1.dashStyle;
                    }
                }
            }

            flag2 = PropertyItem.Find(properties, "property.OverlayShift");
            if (flag2 != null)
            {
                var tmp = flag2.Value;
                if (tmp is int intVal)
                {
                    // The shift, the price marker flag and the right margin are shared settings,
                    // written to every overlay indicator.
                    foreach (ScalperOverlayIndicator panel in this.overlayIndicators)
                    {
                        panel.Shift = (int)intVal;
                    }
                }
            }

            flag2 = PropertyItem.Find(properties, "property.PriceMarkerVisible");
            if (flag2 != null)
            {
                var tmp = flag2.Value;
                if (tmp is bool boolval)
                {
                    foreach (ScalperOverlayIndicator panel in this.overlayIndicators)
                    {
                        panel.PriceMarkerVisible = (bool)boolval;
                    }
                }
            }

            flag2 = PropertyItem.Find(properties, "property.RightMarginPercent");
            if (flag2 != null)
            {
                var tmp = flag2.Value;
                if (tmp is int intval)
                {
                    foreach (ScalperOverlayIndicator panel in this.overlayIndicators)
                    {
                        panel.RightMarginPercent = (int)intval;
                    }
                }
            }

            flag2 = PropertyItem.Find(properties, "symbol");
            if (flag2 != null)
            {
                // The instrument is parsed from the value's text, so a null Value throws
                // NullReferenceException before parsing.
                symbol = CachedInstrument.Parse(flag2.Value.ToString());
            }

            flag2 = PropertyItem.Find(properties, "MARKET_DEPTH_CHART_WIDTH");
            if (flag2 != null)
            {
                // The value is unboxed without a type check, so anything but a boxed int throws
                // InvalidCastException.
                this.marketDepthChartWidth = (int)flag2.Value;
            }

            flag2 = PropertyItem.Find(properties, "account");
            if (flag2 != null)
            {
                this.acc = flag2.Value.ToString();
            }

            // These three run on every callback, even when no key matched. Colors reach child
            // controls first, then layout uses the new sizes, and the redraw request comes last.
            ApplyColorsToChildren();
            LayoutControls();
            RequestRedraw();
        }
    }
}
