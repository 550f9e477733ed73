/*
 * Applies a list of named settings to the scalper control and to the objects it draws with: the
 * grid fields, the order-entry panel, the tick, trade, depth-chart and volume-indicator renderers,
 * the impulse indicators and the overlays. Each setting is looked up by its key in the incoming
 * ArrayList. Most blocks act only when the entry exists and its value has the expected runtime
 * type; otherwise the current setting is left as it was. The same list is then passed on to the
 * linked control. Impulse-indicator changes that affect counting are gathered into one flag, so
 * every indicator's counters are reset together with one timestamp. The method ends by re-applying
 * the colour scheme, laying out the controls and asking for a redraw.
 */
using System;

using System.Collections;

using System.Collections.Generic;

using System.Drawing;

using System.Windows.Forms;

using com.TalnoNor.Trading.controls.element.Scalper;

using com.TalnoNor.Trading.util;

using LorbeVik.Cache.Instruments;

using AccountsUi;

namespace App.Scalper;

public partial class ScalperControl : System.Windows.Forms.Control, Localization.IPropertyCallback, IQuoteListener, IThemeable, Localization.ILayoutHost
{
    /// <summary>
    /// Called with the whole settings list. Each key is read on its own, so a list that holds only
    /// some keys updates only those settings in most blocks. A block runs only when its entry
    /// exists, and usually only when the value's runtime type matches too. The order matters in two
    /// places: the linked control receives the list after this control's own settings are applied,
    /// and the final scheme, layout and redraw calls come after every value is stored.
    /// </summary>
    public void callBack(ArrayList properties)
    {
        // One variable is reused for every lookup. Each block assigns it before testing it, so a
        // result from an earlier key never leaks into a later block.
        DynProperty byName = null;
        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.BackGrounColor");
        // The `is int` pattern checks the type and unboxes in one step. A value of another type,
        // such as a boxed long or a string, skips the block. Color.FromArgb(int) reads the int as
        // packed ARGB: unchecked((int)0xFFFF0000) gives opaque red.
        if (byName != null && byName.Value is int backgroundArgb)
        {
            GridColor = Color.FromArgb(backgroundArgb);
        }
        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.weakGrid");
        // A ControlStyle carries a colour, a width, a dash style and an enabled flag. All four are
        // copied into separate fields of this control, and the strong-grid block below does the
        // same with its own four fields.
        if (byName != null && byName.Value is Localization.ControlStyle weakGridStyle)
        {
            BidColor = weakGridStyle.Color;
            TextPaddingLeft = weakGridStyle.Width;
            RowSpacing = weakGridStyle.DashStyle;
            weakGridEnabled = weakGridStyle.Enabled;
        }
        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.strongGrid");
        if (byName != null && byName.Value is Localization.ControlStyle strongGridStyle)
        {
            AskColor = strongGridStyle.Color;
            TextPaddingTop = strongGridStyle.Width;
            ColumnSpacing = strongGridStyle.DashStyle;
            strongGridEnabled = strongGridStyle.Enabled;
        }
        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.weakGridStep");
        // Step values are stored as given. No range or sign check is done here.
        if (byName != null && byName.Value is int weakGridStep)
        {
            ColumnWidth = weakGridStep;
        }
        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.strongGridStep");
        if (byName != null && byName.Value is int strongGridStep)
        {
            RowHeight = strongGridStep;
        }
        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.Autocenter");
        if (byName != null && byName.Value is bool autoCenterValue)
        {
            autoCenter = autoCenterValue;
        }
        // This lookup calls the DynProperty class through its short name. It is the same
        // FindProperty call used by the fully qualified lines.
        byName = DynProperty.FindProperty(properties, "property.AutocenterType");

        if (byName != null && byName.Value is int autoCenterType)
        {
            // Casting an int to an enum in C# does not validate it. An int with no named member is
            // still stored as an enum value.
            autoCenterMode = (AutocenterMode)autoCenterType;
        }

        // Order-entry keys are read only while order entry is shown and the panel exists.
        // Otherwise every OE key in the list is ignored and nothing from it is kept by this
        // method.
        if (showOrderEntry && orderEntryPanel != null)
        {
            if (orderEntryPanel != null)
            {
                // These three flags are read through GetValue, with true passed as its last
                // argument, and the result is unboxed straight to bool. The flags further down are
                // read through FindProperty instead, with a null check.
                orderEntryPanel.OE_ShowBuyMarketSellMarket = (bool)DynProperty.GetValue(properties, "property.OE_ShowBuyMarketSellMarket", true);
            }

            if (orderEntryPanel != null)
            {
                orderEntryPanel.OE_ShowSellBidBuyASk = (bool)DynProperty.GetValue(properties, "property.OE_ShowSellBidBuyASk", true);
            }

            if (orderEntryPanel != null)
            {
                orderEntryPanel.OE_AddBidAddAsk = (bool)DynProperty.GetValue(properties, "property.OE_AddBidAddAsk", true);
            }

            // The five keys from here on are spelled without the "property." prefix that most
            // other keys use.
            byName = DynProperty.FindProperty(properties, "OE_ClosePos");

            // An entry whose Value is null is skipped, so that button setting keeps its current
            // state. A non-null value is unboxed directly as bool.
            if (orderEntryPanel != null && byName != null && byName.Value != null)
            {
                orderEntryPanel.ShowClosePos = (bool)byName.Value;
            }

            byName = DynProperty.FindProperty(properties, "OE_ReversePos");

            if (orderEntryPanel != null && byName != null && byName.Value != null)
            {
                orderEntryPanel.ShowReversePos = (bool)byName.Value;
            }

            byName = DynProperty.FindProperty(properties, "OE_CancelBids");

            if (orderEntryPanel != null && byName != null && byName.Value != null)
            {
                orderEntryPanel.ShowCancelBids = (bool)byName.Value;
            }

            byName = DynProperty.FindProperty(properties, "OE_CancelAsks");

            if (orderEntryPanel != null && byName != null && byName.Value != null)
            {
                orderEntryPanel.ShowCancelAsks = (bool)byName.Value;
            }

            byName = DynProperty.FindProperty(properties, "OE_CancelAll");

            if (orderEntryPanel != null && byName != null && byName.Value != null)
            {
                orderEntryPanel.ShowCancelAll = (bool)byName.Value;
            }

            // UpdateControls is called once, after all the flags are set, so the panel refreshes
            // with the complete set. It still runs when none of the OE keys were present.
            orderEntryPanel.UpdateControls();
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.scalper.setup.comboCancelPopType");
        // The cancel and replace settings arrive as ints and are cast to PopType. As with the
        // other enum casts, the value is not checked against the named members.
        if (byName != null && byName.Value is int cancelPopType)
        {
            PrimarySwitcher = (PopType)cancelPopType;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.scalper.setup.comboReplacePopType");
        if (byName != null && byName.Value is int replacePopType)
        {
            SecondarySwitcher = (PopType)replacePopType;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.ScalperProductType");
        // The value's type is checked as int, and then the boxed value is cast to the enum.
        if (byName != null && byName.Value is int)
        {
            productType = (ScalperProductType)byName.Value;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.LimitPosition");
        // The limit arrives as text and is turned into a number by Utils.ParseNumber. Values of
        // any other type leave limitPosition unchanged.
        if (byName != null && byName.Value is string)
        {
            limitPosition = Utils.ParseNumber((string)byName.Value);
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.CancewelroTofterClosePos");
        // The key is matched exactly as it is spelled here. Only a bool value is applied.
        if (byName != null && byName.Value is bool cancelAfterClose)
        {
            cancelOrdersAfterClosePos = cancelAfterClose;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.CancelOrdersBeforeOpenPos");
        if (byName != null && byName.Value is bool cancelBeforeOpen)
        {
            cancelOrdersBeforeOpenPos = cancelBeforeOpen;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.SL_Enabled");

        // Only a null entry or a null value is filtered out here. Any other value is unboxed as
        // bool without a type test.
        if (byName != null && byName.Value != null)
        {
            IsBidEnabled = (bool)byName.Value;
        }

        byName = DynProperty.FindProperty(properties, "property.SL_VALUE");

        if (byName != null && byName.Value != null)
        {
            stopLossValue = byName.Value is double ? Convert.ToDouble(byName.Value) : Convert.ToDouble(((Localization.OffsetValue)byName.Value).GetValue());
        }

        byName = DynProperty.FindProperty(properties, "property.TP_Enabled");

        if (byName != null && byName.Value != null)
        {
            IsAskEnabled = (bool)byName.Value;
        }

        byName = DynProperty.FindProperty(properties, "property.TP_VALUE");

        if (byName != null && byName.Value != null)
        {
            takeProfitValue = byName.Value is double ? Convert.ToDouble(byName.Value) : Convert.ToDouble(((Localization.OffsetValue)byName.Value).GetValue());
        }

        byName = DynProperty.FindProperty(properties, "property.TR_ST_Value");

        if (byName != null && byName.Value != null)
        {
            trailingStopValue = byName.Value is double ? Convert.ToDouble(byName.Value) : Convert.ToDouble(((Localization.OffsetValue)byName.Value).GetValue());
        }

        // Quantity keys use a zero-based suffix that matches the array index. For a three-slot
        // array the keys are WorkingQty0 to WorkingQty2, and the same holds for the Increase and
        // Decrease keys.
        for (int i = 0; i < quantitySettings.Length; i++)
        {
            byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.WorkingQty" + i);
            if (byName != null && byName.Value is string)
            {
                // Each of the three quantities is parsed from a string on its own. A missing or
                // non-string entry leaves only that field unchanged.
                quantitySettings[i].WorkingQty = Utils.ParseNumber((string)byName.Value);
            }
            byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.IncreaseQty" + i);
            if (byName != null && byName.Value is string)
            {
                quantitySettings[i].IncreaseQty = Utils.ParseNumber((string)byName.Value);
            }
            byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.DecreaseQty" + i);
            if (byName != null && byName.Value is string)
            {
                quantitySettings[i].DecreaseQty = Utils.ParseNumber((string)byName.Value);
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "ScalperTradingModel");
        // The list's first four entries are assigned in order: list[0] goes to tradingModel1,
        // through list[3] to tradingModel4.
        if (byName != null && byName.Value is List<ScalperTradingModel> list)
        {
            tradingModel1 = list[0];
            tradingModel2 = list[1];
            tradingModel3 = list[2];
            tradingModel4 = list[3];
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.TicksMode");

        // Only the entry's presence is checked. The value is then converted with Convert.ToInt32,
        // and ticks mode is on only when the result is 1. For example, "1" or 1 gives true, and 2
        // gives false. A null value converts to 0, which gives false.
        if (byName != null)
        {
            tickRenderer.TicksMode = Convert.ToInt32(byName.Value) == 1;
        }

        byName = DynProperty.FindProperty(properties, "property.TicksMode.QuoteShift");

        // The shift is applied only when the value is a boxed int.
        if (byName != null && byName.Value is int quoteShift)
        {
            tickRenderer.QuoteShift = quoteShift;
        }

        byName = DynProperty.FindProperty(properties, "property.MinShownSize");

        // The value is turned into text before ParseNumber, so a number or a string is accepted.
        // Both are parsed from their string form.
        if (byName != null)
        {
            tradesRenderer.MinShownSize = Utils.ParseNumber(byName.Value.ToString());
        }

        byName = DynProperty.FindProperty(properties, "property.MonitoredSize");

        if (byName != null)
        {
            // The monitored size is read the same way as MinShownSize: any value goes through
            // ToString and then ParseNumber.
            tradesRenderer.MonitoredSize = Utils.ParseNumber(byName.Value.ToString());
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.TradeBidColors");
        // A PairColor supplies two colours, and Color1 and Color2 are copied to the renderer's
        // first and second colour fields. The ask and spread pairs below are copied the same way.
        if (byName != null && byName.Value is PairColor tradeBidColors)
        {
            tradesRenderer.BidColor1 = tradeBidColors.Color1;
            tradesRenderer.BidColor2 = tradeBidColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.TradeAskColors");
        if (byName != null && byName.Value is PairColor tradeAskColors)
        {
            tradesRenderer.AskColor1 = tradeAskColors.Color1;
            tradesRenderer.AskColor2 = tradeAskColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.TradeSpreadColors");
        if (byName != null && byName.Value is PairColor tradeSpreadColors)
        {
            tradesRenderer.SpreadColor1 = tradeSpreadColors.Color1;
            tradesRenderer.SpreadColor2 = tradeSpreadColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.TickBidStyle");
        // Only the colour and width are taken from this style. Its dash style and enabled flag are
        // not used for ticks.
        if (byName != null && byName.Value is Localization.ControlStyle tickBidStyle)
        {
            tickRenderer.BidColor = tickBidStyle.Color;
            tickRenderer.BidWidth = tickBidStyle.Width;
        }

        byName = DynProperty.FindProperty(properties, "property.TickAskStyle");

        if (byName != null && byName.Value is Localization.ControlStyle tickAskStyle)
        {
            tickRenderer.AskColor = tickAskStyle.Color;
            tickRenderer.AskWidth = tickAskStyle.Width;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.Font");
        // The font is rebuilt only when the int size differs from the current float size. For
        // example, a current size of 9f and a setting of 9 keep the font, while 10 creates a new
        // font. The new Font(FontFamily, float) keeps the family and uses the constructor's
        // defaults of regular style and point units.
        if (byName != null && byName.Value is int fontSize && fontSize != depthChartRenderer.Font.Size)
        {
            depthChartRenderer.Font = new Font(depthChartRenderer.Font.FontFamily, fontSize);
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.TickHeightPixel");
        if (byName != null && byName.Value is int tickHeight)
        {
            // The tick height in pixels is stored on the tick layout as given.
            tickLayout.TickHeightPixel = tickHeight;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.VolumeColoringMode");
        // An int or a string is accepted. Convert.ToInt32 parses a numeric string, so "2" gives 2,
        // but a non-numeric string throws FormatException. The result is cast to BoundsMode.
        if (byName != null && (byName.Value is int || byName.Value is string))
        {
            depthChartRenderer.VolumeColoringMode = (BoundsMode)Convert.ToInt32(byName.Value);
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.CustomMaxVolumeSize");
        if (byName != null && byName.Value is int customMaxVolumeSize)
        {
            depthChartRenderer.CustomMaxVolumeSize = customMaxVolumeSize;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.ShowVerticalGrid");
        if (byName != null && byName.Value is bool showVerticalGrid)
        {
            depthChartRenderer.ShowVerticalGrid = showVerticalGrid;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.ShowSizeInLots");
        if (byName != null && byName.Value is int lotsMode)
        {
            // The int is cast to LotsMode, with no check against the named members.
            depthChartRenderer.ShowSizeInLots = (LotsMode)lotsMode;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.RoundSizeWithPrecision");
        // A BoolNumeric pairs an on/off flag with a number. The flag and the number are copied to
        // separate renderer properties, with the number cast to int. The highlight setting below
        // is read the same way.
        if (byName != null && byName.Value is Localization.BoolNumeric roundSize)
        {
            depthChartRenderer.RoundSize = roundSize.Enabled;
            depthChartRenderer.RoundPrecision = (int)roundSize.Value;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.HighLightOrders");
        if (byName != null && byName.Value is Localization.BoolNumeric highlightOrders)
        {
            depthChartRenderer.HighlightOrders = highlightOrders.Enabled;
            depthChartRenderer.HighlightOrdersSize = (int)highlightOrders.Value;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.ShowPricesInSpread");
        if (byName != null && byName.Value is bool showPricesInSpread)
        {
            depthChartRenderer.ShowPricesInSpread = showPricesInSpread;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.ReverseSizeBar");
        if (byName != null && byName.Value is bool reverseSizeBar)
        {
            depthChartRenderer.ReverseSizeBar = reverseSizeBar;
        }

        // The volume-indicator keys use the "panel.scalper" prefix instead of "property.", so both
        // prefix families appear in the same list.
        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.increaseVolumeIndicatorRenderer.Visible");
        if (byName != null && byName.Value is bool indicatorVisible)
        {
            volumeIndicatorRenderer.Visible = indicatorVisible;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.increaseVolumeIndicatorRenderer.WidthPercent");
        if (byName != null && byName.Value is int indicatorWidthPercent)
        {
            volumeIndicatorRenderer.WidthPercent = indicatorWidthPercent;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.increaseVolumeIndicatorRenderer.Asks");
        // Ask and bid colours for the indicator are single packed ARGB ints. The full-sum colours
        // that follow are pairs.
        if (byName != null && byName.Value is int indicatorAskArgb)
        {
            volumeIndicatorRenderer.AskColor = Color.FromArgb(indicatorAskArgb);
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.increaseVolumeIndicatorRenderer.Bids");
        if (byName != null && byName.Value is int indicatorBidArgb)
        {
            volumeIndicatorRenderer.BidColor = Color.FromArgb(indicatorBidArgb);
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.increaseVolumeIndicatorRenderer.AskFullSumColor");
        if (byName != null && byName.Value is PairColor askFullSumColors)
        {
            volumeIndicatorRenderer.AskFullSumColor1 = askFullSumColors.Color1;
            volumeIndicatorRenderer.AskFullSumColor2 = askFullSumColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.increaseVolumeIndicatorRenderer.BidFullSumColor");
        if (byName != null && byName.Value is PairColor bidFullSumColors)
        {
            volumeIndicatorRenderer.BidFullSumColor1 = bidFullSumColors.Color1;
            volumeIndicatorRenderer.BidFullSumColor2 = bidFullSumColors.Color2;
        }

        // The depth-chart colour pairs from here to MinusOrderTextColor all use the same
        // two-colour pattern: Color1 and Color2 go to the numbered fields.
        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.Asks");
        if (byName != null && byName.Value is PairColor askColors)
        {
            depthChartRenderer.AskColor1 = askColors.Color1;
            depthChartRenderer.AskColor2 = askColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.Bids");
        if (byName != null && byName.Value is PairColor bidColors)
        {
            depthChartRenderer.BidColor1 = bidColors.Color1;
            depthChartRenderer.BidColor2 = bidColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.BestAsk");
        if (byName != null && byName.Value is PairColor bestAskColors)
        {
            depthChartRenderer.BestAskColor1 = bestAskColors.Color1;
            depthChartRenderer.BestAskColor2 = bestAskColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.BestBid");
        if (byName != null && byName.Value is PairColor bestBidColors)
        {
            depthChartRenderer.BestBidColor1 = bestBidColors.Color1;
            depthChartRenderer.BestBidColor2 = bestBidColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.Spreads");
        if (byName != null && byName.Value is PairColor spreadColors)
        {
            depthChartRenderer.SpreadColor1 = spreadColors.Color1;
            depthChartRenderer.SpreadColor2 = spreadColors.Color2;
        }

        // The bare renderer key, with no suffix, holds the chart's border style. Its colour, width
        // and dash style are copied, and the enabled flag is not used.
        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender");
        if (byName != null && byName.Value is Localization.ControlStyle borderStyle)
        {
            depthChartRenderer.BorderColor = borderStyle.Color;
            depthChartRenderer.BorderWidth = borderStyle.Width;
            depthChartRenderer.BorderDashStyle = borderStyle.DashStyle;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.Grid");
        if (byName != null && byName.Value is int gridArgb)
        {
            depthChartRenderer.GridColor = Color.FromArgb(gridArgb);
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.VolumeAskTextColor");
        if (byName != null && byName.Value is PairColor volumeAskTextColors)
        {
            depthChartRenderer.VolumeAskTextColor1 = volumeAskTextColors.Color1;
            depthChartRenderer.VolumeAskTextColor2 = volumeAskTextColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.VolumeBidTextColor");
        if (byName != null && byName.Value is PairColor volumeBidTextColors)
        {
            depthChartRenderer.VolumeBidTextColor1 = volumeBidTextColors.Color1;
            depthChartRenderer.VolumeBidTextColor2 = volumeBidTextColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.PlusOrderTextColor");
        if (byName != null && byName.Value is PairColor plusOrderTextColors)
        {
            depthChartRenderer.PlusOrderTextColor1 = plusOrderTextColors.Color1;
            depthChartRenderer.PlusOrderTextColor2 = plusOrderTextColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.MinusOrderTextColor");
        if (byName != null && byName.Value is PairColor minusOrderTextColors)
        {
            depthChartRenderer.MinusOrderTextColor1 = minusOrderTextColors.Color1;
            depthChartRenderer.MinusOrderTextColor2 = minusOrderTextColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.MaxVolumeAskBackgroundColor");
        // The background colours for the maximum-volume ask and bid are single packed ARGB ints,
        // not pairs.
        if (byName != null && byName.Value is int maxVolumeAskArgb)
        {
            depthChartRenderer.MaxVolumeAskBackColor = Color.FromArgb(maxVolumeAskArgb);
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "panel.scalper.marketDepthChartRender.MaxVolumeBidBackgroundColor");
        if (byName != null && byName.Value is int maxVolumeBidArgb)
        {
            depthChartRenderer.MaxVolumeBidBackColor = Color.FromArgb(maxVolumeBidArgb);
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.BuyColor");
        // Each of these four PairColor keys fills two separate colour properties of this control.
        // Color1 is written first and Color2 second.
        if (byName != null && byName.Value is PairColor buyColors)
        {
            PositionColor = buyColors.Color1;
            LastPriceColor = buyColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.SellColor");
        if (byName != null && byName.Value is PairColor sellColors)
        {
            LossColor = sellColors.Color1;
            ProfitColor = sellColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.ProfitColor");
        if (byName != null && byName.Value is PairColor profitColors)
        {
            StopColor = profitColors.Color1;
            OrderColor = profitColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.LossColor");
        if (byName != null && byName.Value is PairColor lossColors)
        {
            SpreadColor = lossColors.Color1;
            TargetColor = lossColors.Color2;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.PositionPenStyle");
        // Line styles for the position and the orders copy the enabled flag, the width and the
        // dash style onto the depth-chart renderer.
        if (byName != null && byName.Value is Localization.ControlStyle positionPenStyle)
        {
            depthChartRenderer.PositionLineEnabled = positionPenStyle.Enabled;
            depthChartRenderer.PositionLineWidth = positionPenStyle.Width;
            depthChartRenderer.PositionLineDashStyle = positionPenStyle.DashStyle;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.OrderPenStyle");
        if (byName != null && byName.Value is Localization.ControlStyle orderPenStyle)
        {
            depthChartRenderer.OrderLineEnabled = orderPenStyle.Enabled;
            depthChartRenderer.OrderLineWidth = orderPenStyle.Width;
            depthChartRenderer.OrderLineDashStyle = orderPenStyle.DashStyle;
        }

        // The linked control receives the same unmodified list and applies it through its own
        // callBack. This runs after this control's settings above and before the impulse
        // indicators and overlays below are updated.
        if (linkedControl != null)
        {
            linkedControl.callBack(properties);
        }

        // This flag becomes true only when the symbol, BarMaxVolume, Mode or interval of an
        // indicator actually changes. Bar height and colours are not counted, so changing only
        // those leaves the counters as they were.
        bool changed = false;
        for (int i = 0; i < impulseIndicators.Length; i++)
        {
            // Indicator keys use a one-based suffix: impulseIndicators[0] reads SymbolEnabled1,
            // Symbol1 and BarMaxVolume1. The quantity keys above are zero-based.
            byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.SymbolEnabled" + (i + 1));
            if (byName != null && byName.Value is bool)
            {
                impulseIndicators[i].Enabled = (bool)byName.Value;
            }
            byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.Symbol" + (i + 1));
            if (byName != null && byName.Value is InstrumentDescription symbolDescription)
            {
                // The instrument description is resolved through the current user's connection
                // registry. Then the result is compared with != against the indicator's current
                // Quotes, so sending the same instrument again does not mark a change.
                Calendar.Instrument2 instrument = ((Localization.InstrumentRegistry)AppContext2.AppContext.CurrentUser().Connection.GetInstrumentRegistry()).Resolve(symbolDescription);
                if (instrument != impulseIndicators[i].Quotes)
                {
                    impulseIndicators[i].Quotes = instrument;
                    changed = true;
                }
            }
            byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.BarMaxVolume" + (i + 1));
            if (byName != null && byName.Value is double)
            {
                // The comparison is done before the assignment so it sees the old value. For
                // example, if the old value is 500 and the new one is 500, changed stays as it
                // was; if the new one is 800, changed becomes true.
                changed |= impulseIndicators[i].BarMaxVolume != (double)byName.Value;
                impulseIndicators[i].BarMaxVolume = (double)byName.Value;
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.Mode");
        if (byName != null && byName.Value is int)
        {
            // One Mode value is applied to every indicator. The loop records a change if any
            // single indicator's mode differed.
            foreach (ImpulseIndicator indicator in impulseIndicators)
            {
                changed |= indicator.Mode != (ImpulseIndicatorType)byName.Value;
                indicator.Mode = (ImpulseIndicatorType)byName.Value;
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.TimeInterval, s");
        if (byName != null && byName.Value is int)
        {
            foreach (ImpulseIndicator indicator in impulseIndicators)
            {
                // The setting is in seconds and is stored in milliseconds: 5 becomes 5000. The old
                // value is compared before it is overwritten.
                changed |= indicator.TimeIntervalMs != (int)byName.Value * 1000;
                indicator.TimeIntervalMs = (int)byName.Value * 1000;
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.BarHeight, %");
        if (byName != null && byName.Value is int)
        {
            // Bar height is applied to every indicator without touching changed, so it never
            // triggers a reset.
            foreach (ImpulseIndicator indicator in impulseIndicators)
            {
                indicator.BarHeightPercent = (int)byName.Value;
            }
        }

        if (changed)
        {
            // One timestamp is taken for all indicators, so their counters restart from the same
            // point in time. DateTime.Ticks counts 100-nanosecond units.
            DateTime dateTime = Utils.GetCurrentTime();
            long lastUpdate = dateTime.Ticks;
            foreach (ImpulseIndicator indicator in impulseIndicators)
            {
                // Counters are reset only once, after all counting-related settings have been
                // applied, rather than once per changed field.
                indicator.ResetCounters(lastUpdate);
            }
        }

        // Each bar colour arrives as a packed ARGB int and is applied alike to every indicator.
        // None of these colours affects changed.
        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.BuyBar");
        if (byName != null && byName.Value is int)
        {
            foreach (ImpulseIndicator indicator in impulseIndicators)
            {
                indicator.BuyBarColor = Color.FromArgb((int)byName.Value);
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.BuyBarOverflow");
        if (byName != null && byName.Value is int)
        {
            foreach (ImpulseIndicator indicator in impulseIndicators)
            {
                indicator.BuyOverflowColor = Color.FromArgb((int)byName.Value);
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.SellBar");
        if (byName != null && byName.Value is int)
        {
            foreach (ImpulseIndicator indicator in impulseIndicators)
            {
                indicator.SellBarColor = Color.FromArgb((int)byName.Value);
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.SellBarOverflow");
        if (byName != null && byName.Value is int)
        {
            foreach (ImpulseIndicator indicator in impulseIndicators)
            {
                indicator.SellOverflowColor = Color.FromArgb((int)byName.Value);
            }
        }

        // Overlay keys are one-based like the indicator keys: overlays[0] reads OverlayVisible1,
        // OverlaySymbol1 and so on.
        for (int i = 0; i < overlays.Length; i++)
        {
            byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.OverlayVisible" + (i + 1));
            if (byName != null && byName.Value is bool)
            {
                overlays[i].Visible = (bool)byName.Value;
            }
            byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.OverlaySymbol" + (i + 1));
            if (byName != null && byName.Value is InstrumentDescription overlayDescription)
            {
                // The overlay's security is resolved through the same registry as the indicator
                // symbols. Unlike the indicators, it is assigned without a change check and
                // without any counter reset.
                overlays[i].Security = ((Localization.InstrumentRegistry)AppContext2.AppContext.CurrentUser().Connection.GetInstrumentRegistry()).Resolve(overlayDescription);
            }
            byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.OverlayDataType" + (i + 1));
            if (byName != null && (byName.Value is int || byName.Value is string))
            {
                // The data type may arrive as an int or as a numeric string, and Convert.ToInt32
                // handles both. For example, "1" gives 1.
                overlays[i].PriceSource = Convert.ToInt32(byName.Value);
            }
            byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.OverlayStyle" + (i + 1));
            // The overlay takes its colour, its pen width and its dash style from the
            // ControlStyle, and ignores the enabled flag.
            if (byName != null && byName.Value is Localization.ControlStyle overlayStyle)
            {
                overlays[i].Color = overlayStyle.Color;
                overlays[i].PenWidth = overlayStyle.Width;
                overlays[i].LineStyle = overlayStyle.DashStyle;
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.OverlayShift");
        if (byName != null && byName.Value is int)
        {
            // Shift, price-marker visibility and right margin are each a single value written to
            // every overlay.
            foreach (ScalperOverlay overlay in overlays)
            {
                overlay.Shift = (int)byName.Value;
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.PriceMarkerVisible");
        if (byName != null && byName.Value is bool)
        {
            foreach (ScalperOverlay overlay in overlays)
            {
                overlay.PriceMarkerVisible = (bool)byName.Value;
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "property.RightMarginPercent");
        if (byName != null && byName.Value is int)
        {
            foreach (ScalperOverlay overlay in overlays)
            {
                overlay.RightMarginPercent = (int)byName.Value;
            }
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "symbol");
        // The symbol entry is read when present, whatever its type. Its text form is passed to
        // Calendar.NumberFormat.Parse.
        if (byName != null)
        {
            currentSymbol = Calendar.NumberFormat.Parse(byName.Value.ToString());
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "MARKET_DEPTH_CHART_WIDTH");
        if (byName != null)
        {
            // The width is unboxed straight to int, with no type test.
            marketDepthChartWidth = (int)byName.Value;
        }

        byName = com.TalnoNor.Trading.util.DynProperty.FindProperty(properties, "account");
        if (byName != null)
        {
            // The account is stored as the text form of the value.
            accountName = byName.Value.ToString();
        }

        // These three calls run on every invocation, even when no key matched. So an empty list
        // still re-applies the scheme, lays the controls out again and asks for a redraw, using
        // the values stored above.
        ApplyColorScheme();
        LayoutControls();
        RequestRedraw();
    }
}
