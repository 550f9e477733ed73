/*
 * Builds the list of setting descriptors that a settings editor shows for this scalper control.
 * Each DynProperty carries a key, a value read at that moment from the control, its scalperCfg,
 * its renderers or its order panels, a type flag and a group. Most also get a SortIndex, and many
 * get a "#n#label" SeparatorGroup. Which entries appear depends on
 * IsShowOrderPanelFunctionalityButtons, futures mode, Localizer.IsNetEnabled switches, premium
 * mode, and whether an instrument, an account and a marker drawer exist. Checkbox and combo
 * entries name their dependents in AssignedProperty, and those dependents carry Enabled and
 * EnabilityValue so the editor can switch them together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using AccountsUi;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element.Scalper;
using com.TalnoNor.Trading.util;
using Localization;
using OrderEntry2;
using LorbeVik.Cache.Instruments;
using static com.TalnoNor.Trading.util.Utils;

namespace App.Scalper
{
    public partial class ScalperControl : Control, ICustomDynPropertyProvider, IQuoteListener, IThemeable, ICloned
    {
        /// <summary>
        /// Each read of the getter builds a new ArrayList from the control's current state, so the
        /// list reflects the settings at the moment of the call rather than tracking later changes.
        /// Entries are appended in code order. SortIndex values repeat across groups and separator
        /// groups (many blocks start again at 0 or 1), so an index only ranks entries that share a
        /// group.
        /// </summary>
        public ArrayList Properties
        {
            get
            {
                // Holds the DynProperty entries, plus those taken from the marker drawer, in the
                // order they are added. Nothing is removed after being added, and the list is
                // returned as it stands at the end.
                ArrayList al = new ArrayList();
                // group and separatorGroup act as running state for the whole getter. Each block
                // reassigns them, and every entry takes whatever value they hold when it is
                // created or when SeparatorGroup is set. A block that does not reset
                // separatorGroup therefore inherits the label of the block before it.
                String group = null;
                String separatorGroup = null;

                group = "property.General";

                // Colors are passed as the int from Color.ToArgb together with the ARGB_COLOR
                // flag, not as Color objects. The key is used exactly as spelled, so an editor or
                // reader that looks the entry up must use the same spelling.
                DynProperty prp = new DynProperty("property.BackGrounColor", GridColor.ToArgb(), (uint)DynProperty.PropertyTypes.ARGB_COLOR, group) { SortIndex = 10 };
                al.Add(prp);

                // Combining HATCH_STYLE and PEN_STYLE with a bitwise OR makes one entry edit a
                // whole ControlStyle. Here that style is built from BidColor, RowSpacing and
                // TextPaddingLeft. BottomTopAssociation mirrors graphicalModel.ShowHover, which
                // also drives the step entry linked just below.
                prp = new DynProperty("property.weakGrid", new ControlStyle(BidColor, RowSpacing, TextPaddingLeft)
                {
                    EnableEnabilityProperties = true,
                    BottomTopAssociation = graphicalModel.ShowHover
                },
                    (uint)(DynProperty.PropertyTypes.HATCH_STYLE | DynProperty.PropertyTypes.PEN_STYLE),

                    group)
                { SortIndex = 0 };

                // AssignedProperty ties the step entry to this style entry. The step entry's own
                // Enabled and EnabilityValue are both set from graphicalModel.ShowHover, so the
                // pair reads the same flag.
                prp.AssignedProperty.Add("property.weakGridStep");
                al.Add(prp);

                // A type of 0 sets no PropertyTypes flag, and the value is ColumnWidth. Minimal 1
                // keeps the step from being set to zero or below.
                prp = new DynProperty("property.weakGridStep", ColumnWidth, 0, group) { SortIndex = 1 };
                prp.Minimal = 1;
                prp.Enabled = graphicalModel.ShowHover;
                prp.EnabilityValue = graphicalModel.ShowHover;
                al.Add(prp);

                // Follows the same pattern as the weak-grid pair, but uses AskColor, ColumnSpacing
                // and TextPaddingTop. Both the style and its step entry are tied to
                // graphicalModel.ShowStrongHover.
                prp = new DynProperty("property.strongGrid", new ControlStyle(AskColor, ColumnSpacing, TextPaddingTop)
                {
                    EnableEnabilityProperties = true,
                    BottomTopAssociation = graphicalModel.ShowStrongHover
                },
                    (uint)(DynProperty.PropertyTypes.HATCH_STYLE | DynProperty.PropertyTypes.PEN_STYLE),
                    group)
                {
                    SortIndex = 2
                };

                prp.AssignedProperty.Add("property.strongGridStep");
                al.Add(prp);
                // RowHeight is the value for the strong-grid step, with the same lower bound of 1
                // and the same enabling source as the style entry above.
                prp = new DynProperty("property.strongGridStep", RowHeight, 0, group) { SortIndex = 3 };
                prp.Minimal = 1;
                prp.Enabled = graphicalModel.ShowStrongHover;
                prp.EnabilityValue = graphicalModel.ShowStrongHover;
                al.Add(prp);

                // The Autocenter checkbox lists AutocenterType as its dependent. The combo below
                // starts enabled only when graphicalModel.Autocenter is true.
                prp = new DynProperty("property.Autocenter", graphicalModel.Autocenter, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                prp.Tooltip = Localizer.GetString("property.Autocenter.Tooltip");
                prp.SortIndex = 4;
                prp.AssignedProperty.Add("property.AutocenterType");
                al.Add(prp);


                // The enum is stored as an int, and each ComboItem carries the int of one
                // AutocenterType member (Center, Bid, Ask). The current value selects its item by
                // matching that int, so adding an enum member also needs a new item here.
                prp = new DynProperty("property.AutocenterType", (int)graphicalModel.AutocenterType, DynProperty.PropertyTypes.ENUM, group);
                prp.COMBOBOX_TYPE = DynProperty.COMBOBOX;
                List<ComboItem> listTypes = new List<ComboItem>();
                listTypes.Add(new ComboItem(Localizer.GetString("panel.scalper.autocenterType.center"), (int)AutocenterType.Center));
                listTypes.Add(new ComboItem(Localizer.GetString("panel.scalper.autocenterType.bid"), (int)AutocenterType.Bid));
                listTypes.Add(new ComboItem(Localizer.GetString("panel.scalper.autocenterType.ask"), (int)AutocenterType.Ask));
                prp.ObjectVariants = listTypes.ToArray();
                prp.SortIndex = 5;
                prp.Enabled = graphicalModel.Autocenter;
                al.Add(prp);

                {

                    // Starts the Trading group. The surrounding braces only limit the scope of the
                    // local names declared inside them.
                    group = "property.Trading";
                    // Two combos, for the cancel and replace pop types, offer the same LIFO and
                    // FIFO items. Each localization key is built from the enum member name, so
                    // LIFO reads "property.scalper.setup.comboPopTypeItem.LIFO". PrimarySwitcher
                    // feeds the cancel combo and SecondarySwitcher feeds the replace combo, both
                    // cast to int.
                    DynProperty prpCancelTypePop = new DynProperty("property.scalper.setup.comboCancelPopType", (int)PrimarySwitcher, (uint)DynProperty.PropertyTypes.ENUM, group);
                    prpCancelTypePop.COMBOBOX_TYPE = DynProperty.COMBOBOX;
                    prpCancelTypePop.ObjectVariants = new object[]
                    {
                        new ComboItem(Localizer.GetString($"property.scalper.setup.comboPopTypeItem.{ScalperCfg.PopType.LIFO.ToString()}"), (int)ScalperCfg.PopType.LIFO),
                        new ComboItem(Localizer.GetString($"property.scalper.setup.comboPopTypeItem.{ScalperCfg.PopType.FIFO.ToString()}"), (int)ScalperCfg.PopType.FIFO)
                    }; //popuptypes
                    prpCancelTypePop.Tooltip = Localizer.GetString("property.scalper.setup.comboCancelPopType.tooltip");
                    prpCancelTypePop.SortIndex = 0;
                    al.Add(prpCancelTypePop);
                    // Repeats the item array rather than sharing it, so each combo holds its own
                    // ObjectVariants array.
                    DynProperty prpReplacePopTypepop = new DynProperty("property.scalper.setup.comboReplacePopType", (int)SecondarySwitcher, (uint)DynProperty.PropertyTypes.ENUM, group);
                    prpReplacePopTypepop.COMBOBOX_TYPE = DynProperty.COMBOBOX;
                    prpReplacePopTypepop.ObjectVariants = new object[]
                    {
                        new ComboItem(Localizer.GetString($"property.scalper.setup.comboPopTypeItem.{ScalperCfg.PopType.LIFO.ToString()}"), (int)ScalperCfg.PopType.LIFO),
                        new ComboItem(Localizer.GetString($"property.scalper.setup.comboPopTypeItem.{ScalperCfg.PopType.FIFO.ToString()}"), (int)ScalperCfg.PopType.FIFO)
                    }; //popuptypes
                    prpReplacePopTypepop.Tooltip = Localizer.GetString("property.scalper.setup.comboReplacePopType.tooltip");
                    prpReplacePopTypepop.SortIndex = 1;
                    al.Add(prpReplacePopTypepop);

                    //orderpanel settings
                    if (IsShowOrderPanelFunctionalityButtons && scalperOrderPanels != null)
                    {
                        // This separator label is localized as it is built, while the separators
                        // further down embed a raw key after the "#n#" prefix. The null check on
                        // scalperOrderPanels in the condition guards every dereference in this
                        // block.
                        String separatorGroupQuickTrading = "#1#" + Localizer.GetString("property.SeparatorGroup.QuickTrading");
                        // Outside futures mode, this is the only quick-trading checkbox, at
                        // SortIndex 0.
                        DynProperty prp2 = new DynProperty("property.OE_ShowBuyMarketSellMarket", scalperOrderPanels.OE_ShowBuyMarketSellMarket, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                        prp2.SortIndex = 0;
                        prp2.SeparatorGroup = separatorGroupQuickTrading;
                        al.Add(prp2);

                        // Only in futures mode are two more quick-trading checkboxes added, at
                        // SortIndex 1 and 2, so that separator group holds one entry or three.
                        if (NewStyleOrderEntryPanel2.IsFutures)
                        {
                            prp2 = new DynProperty("property.OE_ShowSellBidBuyASk", scalperOrderPanels.OE_ShowSellBidBuyASk, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                            prp2.SortIndex = 1;
                            prp2.SeparatorGroup = separatorGroupQuickTrading;
                            al.Add(prp2);
                            prp2 = new DynProperty("property.OE_AddBidAddAsk", scalperOrderPanels.OE_AddBidAddAsk, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                            prp2.SortIndex = 2;
                            prp2.SeparatorGroup = separatorGroupQuickTrading;
                            al.Add(prp2);
                        }

                        // Each button checkbox below is added only when Localizer.IsNetEnabled
                        // returns false for its key. The same key supplies the PropertyComment
                        // text. These keys lack the "property." prefix used elsewhere.
                        var separatorGroupButtons = "#2#" + Localizer.GetString("property.SeparatorViewButtons");
                        if (!Localizer.IsNetEnabled("panel.newOrderEntry.closePosButton"))
                        {
                            // The value is read from the closePosButton member of
                            // scalperOrderPanels, as are the other button flags from their own
                            // members.
                            prp2 = new DynProperty("OE_ClosePos", scalperOrderPanels.closePosButton, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                            prp2.PropertyComment = Localizer.GetString("panel.newOrderEntry.closePosButton");
                            prp2.SortIndex = 0;
                            prp2.SeparatorGroup = separatorGroupButtons;
                            al.Add(prp2);
                        }

                        if (!Localizer.IsNetEnabled("panel.newOrderEntry.reversePosButton"))
                        {
                            prp2 = new DynProperty("OE_ReversePos", scalperOrderPanels.reversPosButton, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                            prp2.PropertyComment = Localizer.GetString("panel.newOrderEntry.reversePosButton");
                            prp2.SortIndex = 1;
                            prp2.SeparatorGroup = separatorGroupButtons;
                            al.Add(prp2);
                        }

                        if (!Localizer.IsNetEnabled("panel.newOrderEntry.cancelBidsButton"))
                        {
                            prp2 = new DynProperty("OE_CancelBids", scalperOrderPanels.cancelBidsButton, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                            prp2.PropertyComment = Localizer.GetString("panel.newOrderEntry.cancelBidsButton");
                            prp2.SortIndex = 2;
                            prp2.SeparatorGroup = separatorGroupButtons;
                            al.Add(prp2);
                        }

                        if (!Localizer.IsNetEnabled("panel.newOrderEntry.cancelAsksButton"))
                        {
                            prp2 = new DynProperty("OE_CancelAsks", scalperOrderPanels.cancelAsksButton, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                            prp2.PropertyComment = Localizer.GetString("panel.newOrderEntry.cancelAsksButton");
                            prp2.SortIndex = 3;
                            prp2.SeparatorGroup = separatorGroupButtons;
                            al.Add(prp2);
                        }

                        if (!Localizer.IsNetEnabled("panel.newOrderEntry.cancelAllButton"))
                        {
                            prp2 = new DynProperty("OE_CancelAll", scalperOrderPanels.cancelAllButton, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                            prp2.PropertyComment = Localizer.GetString("panel.newOrderEntry.cancelAllButton");
                            prp2.SortIndex = 4;
                            prp2.SeparatorGroup = separatorGroupButtons;
                            al.Add(prp2);
                        }
                    }

                    // This block and the quantities block below run only when the order-panel
                    // buttons are not shown, which is the opposite of the condition above. The two
                    // branches never both contribute entries.
                    if (!IsShowOrderPanelFunctionalityButtons)
                    {
                        // Outside premium mode, the product-type combo is still built but is
                        // placed in the "property.hidden" group rather than Trading.
                        prp = new DynProperty("property.ScalperProductType", (int)ProductTypeProperty, DynProperty.PropertyTypes.ENUM, Utils.IS_PREMIUM_MODE ? group : "property.hidden");
                        prp.SortIndex = 1;
                        prp.COMBOBOX_TYPE = DynProperty.COMBOBOX;
                        // The first item is BoundProductType.Default. After it comes one item per
                        // product type returned by the current user's DCache, labelled through
                        // "ProductType." plus the enum name and valued by the enum's int.
                        List<object> enumProductType = new List<object> { new ComboItem(Localizer.GetString("ScalperProductType.GeneralDefaults"), (int)BoundProductType.Default) };
                        foreach (ProductType pt in AppContext2.AppContext.CurrentUser().settings.DCache.GetProductTypes())
                        {
                            enumProductType.Add(new ComboItem(Localizer.GetString("ProductType." + pt.ToString()), (int)pt));
                        }
                        prp.ObjectVariants = enumProductType.ToArray();
                        al.Add(prp);

                        // NUMBER entries take their value as a string. MaximumPosition is cast to
                        // decimal and then formatted with decimal.ToString(), which uses the
                        // current culture. For example, 5 gives "5". With Minimal 1, Increment 1
                        // and DecimalPlaces 0, the editor offers whole numbers from 1.
                        prp = new DynProperty("property.LimitPosition", ((decimal)this.scalperCfg.MaximumPosition).ToString(), (uint)DynProperty.PropertyTypes.NUMBER, group);
                        prp.SortIndex = 2;
                        prp.Minimal = 1;
                        prp.Increment = 1;
                        prp.DecimalPlaces = 0;
                        prp.ValidatorHandlerAction = MarketDepthPanel.ValidateDecimalValue;
                        al.Add(prp);

                        // Each cancel flag comes straight from scalperCfg and is shown as a plain
                        // checkbox with no dependents.
                        prp = new DynProperty("property.CancewelroTofterClosePos", scalperCfg.CancelOrdersAfterClosePos, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                        prp.SortIndex = 3;
                        al.Add(prp);

                        prp = new DynProperty("property.CancelOrdersBeforeOpenPos", scalperCfg.CancelOrdersBeforeOpenPos, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                        prp.SortIndex = 4;
                        al.Add(prp);

                        // SL entries stay in the Trading group only when both ThereIs_SL and
                        // ThereIs_PairProtectionOrders are true, and likewise for TP. For example,
                        // with SL available but no pair protection orders, every SL entry,
                        // including the trailing one, goes to "property.hidden".
                        String visibilityForSLPair = ThereIs_SL && ThereIs_PairProtectionOrders ? group : "property.hidden";
                        String visibilityForTPPair = ThereIs_TP && ThereIs_PairProtectionOrders ? group : "property.hidden";

                        // The SL checkbox takes its value from IsBidEnabled, and the TP checkbox
                        // from IsAskEnabled.
                        prp = new DynProperty("property.SL_Enabled", IsBidEnabled, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, visibilityForSLPair);
                        prp.SortIndex = 6;
                        al.Add(prp);

                        prp = new DynProperty("property.TP_Enabled", IsAskEnabled, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, visibilityForTPPair);
                        prp.SortIndex = 7;
                        al.Add(prp);

                        // The constructor value is replaced at once by a TickComboValue that adds
                        // the instrument's PointSize and OffsetMode to the offset data. When
                        // CurrentInstrument is null, it falls back to 0 and OffsetModeView.Tick,
                        // so the entry is still built.
                        prp = new DynProperty("property.SL_VALUE", constructedSL_OffsetData, (uint)(DynProperty.PropertyTypes.TICK_COMBO | DynProperty.PropertyTypes.HAS_SUBPROPERTIES), visibilityForSLPair);
                        prp.Value = new TickComboValue(constructedSL_OffsetData, this.CurrentInstrument?.PointSize ?? 0, this.CurrentInstrument?.OffsetMode ?? OffsetModeView.Tick);
                        prp.SortIndex = 8;
                        al.Add(prp);

                        prp = new DynProperty("property.TP_VALUE", constructedTP_OffsetData, (uint)(DynProperty.PropertyTypes.TICK_COMBO | DynProperty.PropertyTypes.HAS_SUBPROPERTIES), visibilityForTPPair);
                        prp.Value = new TickComboValue(constructedTP_OffsetData, this.CurrentInstrument?.PointSize ?? 0, this.CurrentInstrument?.OffsetMode ?? OffsetModeView.Tick);
                        prp.SortIndex = 9;
                        al.Add(prp);

                        // The trailing-stop offset uses the SL visibility string, so it is shown
                        // or hidden together with the SL pair.
                        prp = new DynProperty("property.TR_ST_Value", constructedTR_ST_OffsetData, (uint)(DynProperty.PropertyTypes.TICK_COMBO | DynProperty.PropertyTypes.HAS_SUBPROPERTIES), visibilityForSLPair);
                        prp.Value = new TickComboValue(constructedTR_ST_OffsetData, this.CurrentInstrument?.PointSize ?? 0, this.CurrentInstrument?.OffsetMode ?? OffsetModeView.Tick);
                        prp.SortIndex = 10;
                        al.Add(prp);
                    }
                    //order quantities
                    if (!IsShowOrderPanelFunctionalityButtons)
                    {
                        // Adds one working, increase and decrease triple per trading profile. Keys
                        // use the zero-based index, while the separator label uses the one-based
                        // one. For i = 0, the keys end in "0" and the separator is
                        // "#0#property.WorkingQty1". The three entries share that separator and
                        // take SortIndex 1 to 3.
                        for (int i = 0; i < scalperCfg.ScalperTradingProfiles.Length; i++)
                        {
                            separatorGroup = $"#{i}#property.WorkingQty{i + 1}";
                            // Each quantity is cast to decimal and turned into a string in the
                            // same way as the position limit. Each has a lower bound of 1 and uses
                            // the decimal validator.
                            DynProperty wk = new DynProperty("property.WorkingQty" + i.ToString(), ((decimal)this.scalperCfg.ScalperTradingProfiles[i].WorkingQty).ToString(), (uint)DynProperty.PropertyTypes.NUMBER, group);
                            wk.SortIndex = 1;
                            wk.Minimal = 1;
                            wk.SeparatorGroup = separatorGroup;
                            wk.PropertyComment = Localizer.GetString("property.WorkingQty");
                            wk.ValidatorHandlerAction = MarketDepthPanel.ValidateDecimalValue;
                            al.Add(wk);

                            DynProperty incQty = new DynProperty("property.IncreaseQty" + i.ToString(), ((decimal)this.scalperCfg.ScalperTradingProfiles[i].IncreaseQty).ToString(), (uint)DynProperty.PropertyTypes.NUMBER, group);
                            incQty.SortIndex = 2;
                            incQty.Minimal = 1;
                            incQty.SeparatorGroup = separatorGroup;
                            incQty.PropertyComment = Localizer.GetString("property.IncreaseQty");
                            incQty.ValidatorHandlerAction = MarketDepthPanel.ValidateDecimalValue;
                            al.Add(incQty);

                            DynProperty decQty = new DynProperty("property.DecreaseQty" + i.ToString(), ((decimal)this.scalperCfg.ScalperTradingProfiles[i].DecreaseQty).ToString(), (uint)DynProperty.PropertyTypes.NUMBER, group);
                            decQty.SortIndex = 3;
                            decQty.Minimal = 1;
                            decQty.SeparatorGroup = separatorGroup;
                            decQty.PropertyComment = Localizer.GetString("property.DecreaseQty");
                            decQty.ValidatorHandlerAction = MarketDepthPanel.ValidateDecimalValue;
                            al.Add(decQty);
                        }
                        // Clone results of four settings objects are gathered into one list, which
                        // becomes the single value of the EDIT_ORDER_AND_PROTECTION_ORDERS entry.
                        var trModels = new List<ScalperTradingModel>
                        {
                            scalperCfg.LocSettings.Clone(),
                            scalperCfg.StopSettings.Clone(),
                            scalperCfg.ProtectionSettingsExternalForLocStops.Clone(),
                            scalperCfg.ProtectionSettingsExternalForStopStop.Clone()
                        };

                        // CurrentInstrument is passed through ObjectVariants rather than as the
                        // value. separatorGroup still holds the label from the last profile
                        // iteration, or null when there are no profiles, so this entry joins that
                        // last profile's separator.
                        var orderQtyTradingModels = new DynProperty("ScalperTradingModel",
                                trModels,
                                (uint)DynProperty.PropertyTypes.EDIT_ORDER_AND_PROTECTION_ORDERS,
                                group)
                        { ObjectVariants = new object[] { CurrentInstrument }, SeparatorGroup = separatorGroup, SortIndex = 66 };
                        al.Add(orderQtyTradingModels);

                        // The reset to null leaves the first two Time & Sales entries without a
                        // separator group.
                        group = "property.Time & Sales chart";
                        separatorGroup = null;
                        {
                            // The mode combo maps ShowQuotesPriceLines to 1 (trades and quotes) or
                            // 0 (trades). AssignedProperty is replaced with a new list here
                            // instead of being appended to.
                            DynProperty ticksMode = new DynProperty("property.TicksMode", scalperCfg.TicksStreamMode.ShowQuotesPriceLines ? 1 : 0, (uint)DynProperty.PropertyTypes.ENUM, group);
                            ticksMode.SortIndex = 0;
                            ticksMode.ObjectVariants = new List<ComboItem>() { new ComboItem(Localizer.GetString("property.Mode.Trages & Quotes"), 1), new ComboItem(Localizer.GetString("property.Mode.Trades"), 0) }.ToArray();
                            ticksMode.SeparatorGroup = separatorGroup;
                            ticksMode.AssignedProperty = new List<string>() { "property.TicksMode.QuoteShift" };
                            al.Add(ticksMode);

                            // The quote shift starts enabled only in quotes mode. Its
                            // EnabilityValue of 1 matches the combo value that turns it on.
                            prp = new DynProperty("property.TicksMode.QuoteShift", this.scalperCfg.TicksStreamMode.Queue, 0, group);
                            prp.SortIndex = 1;
                            prp.Minimal = 1;
                            prp.Enabled = scalperCfg.TicksStreamMode.ShowQuotesPriceLines;
                            prp.EnabilityValue = 1;
                            prp.SeparatorGroup = separatorGroup;
                            al.Add(prp);

                            separatorGroup = "#1#property.Filters";

                            // These size filters use Convert.ToDecimal and the minimal-value
                            // validator, unlike the quantity entries, which use the decimal
                            // validator.
                            prp = new DynProperty("property.MinShownSize", Convert.ToDecimal(scalperCfg.UnbindedMinChartSize()).ToString(), (uint)DynProperty.PropertyTypes.NUMBER, group);
                            prp.SortIndex = 1;
                            prp.Minimal = 1;
                            prp.SeparatorGroup = separatorGroup;
                            prp.ValidatorHandlerAction = MarketDepthPanel.ValidateMinimalValue;
                            al.Add(prp);

                            prp = new DynProperty("property.MonitoredSize", Convert.ToDecimal(scalperCfg.UnbindedMonitoredSize()).ToString(), (uint)DynProperty.PropertyTypes.NUMBER, group);
                            prp.SortIndex = 2;
                            prp.Minimal = 1;
                            prp.SeparatorGroup = separatorGroup;
                            prp.ValidatorHandlerAction = MarketDepthPanel.ValidateMinimalValue;

                            al.Add(prp);

                            separatorGroup = "#2#property.Appearence";

                            // Each PairColor is built as text color first and back color second.
                            // The same order is used for every pair-color entry in this getter.
                            prp = new DynProperty("property.TradeAskColors", new PairColor(scalperCfg.TickHistoryColors.UpSideTextColor, scalperCfg.TickHistoryColors.UpSideBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                            prp.SortIndex = 4;
                            prp.SeparatorGroup = separatorGroup;
                            al.Add(prp);

                            prp = new DynProperty("property.TradeBidColors", new PairColor(scalperCfg.TickHistoryColors.DownSideTextColor, scalperCfg.TickHistoryColors.DownSideBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                            prp.SortIndex = 5;
                            prp.SeparatorGroup = separatorGroup;
                            al.Add(prp);

                            prp = new DynProperty("property.TradeSpreadColors", new PairColor(scalperCfg.TickHistoryColors.SpreadWithrawalTextColor, scalperCfg.TickHistoryColors.SpreadWithrawalBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                            prp.SortIndex = 6;
                            prp.SeparatorGroup = separatorGroup;
                            al.Add(prp);

                            // The tick styles pass 0 as the middle ControlStyle argument and set
                            // TextAssociation in place of BottomTopAssociation.
                            // EnableEnabilityProperties is false.
                            prp = new DynProperty("property.TickAskStyle", new ControlStyle(this.scalperCfg.TicksStreamMode.UpTextColor, 0, this.scalperCfg.TicksStreamMode.UpTextBackColor)
                            {
                                EnableEnabilityProperties = false,
                                TextAssociation = true
                            },
                                (uint)(DynProperty.PropertyTypes.HATCH_STYLE | DynProperty.PropertyTypes.PEN_STYLE),
                                group)
                            {
                                SortIndex = 7
                            };
                            prp.SeparatorGroup = separatorGroup;
                            al.Add(prp);

                            prp = new DynProperty("property.TickBidStyle", new ControlStyle(this.scalperCfg.TicksStreamMode.DownTextColor, 0, this.scalperCfg.TicksStreamMode.DownTextBackColor)
                            {
                                EnableEnabilityProperties = false,
                                TextAssociation = true
                            },
                                (uint)(DynProperty.PropertyTypes.HATCH_STYLE | DynProperty.PropertyTypes.PEN_STYLE),
                                group)
                            {
                                SortIndex = 8
                            };
                            prp.SeparatorGroup = separatorGroup;
                            al.Add(prp);
                        }
                    }

                }

                // The Market depth group is built in both order-panel modes. Only the blocks
                // wrapped in the order-panel check differ.
                group = "property.Market depth";

                //Market depth Profile
                {
                    // multiprofile settings
                    separatorGroup = "#0#property.LvL 2 view";
                    // The font size is limited to between 6 and 32 in steps of 1.
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.Font", this.marketDepthChartRender.DescriptionFont.Size, 0, group);
                    prp.Minimal = 6;
                    prp.Maximal = 32;
                    prp.Increment = 1;
                    prp.SeparatorGroup = separatorGroup;
                    prp.SortIndex = 0;
                    al.Add(prp);

                    // The pixel height of one tick has a lower bound of 1.
                    prp = new DynProperty("property.TickHeightPixel", this.marketDepthChart.HighetOneTickInPixels, 0, group);
                    prp.SortIndex = 2;
                    prp.SeparatorGroup = separatorGroup;
                    prp.Minimal = 1;
                    al.Add(prp);

                    // Uses TURN_OFF_RELATION over five dependents. The combo items carry the ints
                    // 0 to 3, while the dependents below check BoundsMode members in Enabled and
                    // list ints in EnabilityValue, so the labels, the ints and those checks have
                    // to stay in step.
                    prp = new DynProperty("property.VolumeColoringMode", (int)this.marketDepthChartRender.VolumeColoringMode, DynProperty.PropertyTypes.ENUM, group);
                    prp.SortIndex = 3;
                    prp.DynPropertyRelationType = DynProperty.DynPropertyRelationTypes.TURN_OFF_RELATION;
                    prp.AssignedProperty = new List<string>() { "panel.scalper.marketDepthChartRender.BestAsk", "panel.scalper.marketDepthChartRender.BestBid", "panel.scalper.marketDepthChartRender.Bids", "panel.scalper.marketDepthChartRender.Asks", "panel.scalper.marketDepthChartRender.CustomMaxVolumeSize" };
                    prp.ObjectVariants = new List<ComboItem>() { new ComboItem(Localizer.GetString("property.enum.VolumeColoringMode.RelativeVolume"), 0), new ComboItem(Localizer.GetString("property.enum.VolumeColoringMode.RevativeCustomVolume"), 1), new ComboItem(Localizer.GetString("property.enum.VolumeColoringMode.StepByMaxVolume"), 2), new ComboItem(Localizer.GetString("property.enum.VolumeColoringMode.RelativeMaxVolume"), 3) }.ToArray();
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    // The custom maximum size lists {1, 3} as its EnabilityValue. It starts
                    // enabled only when the current mode is RevativeCustomVolume or
                    // RelativeMaxVolume.
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.CustomMaxVolumeSize", (int)marketDepthChartRender.CustomMaxVolumeSize, 0, group);
                    prp.SortIndex = 4;
                    prp.EnabilityValue = new int[] { 1, 3 };
                    prp.Enabled = this.marketDepthChartRender.VolumeColoringMode == BoundsMode.RevativeCustomVolume || this.marketDepthChartRender.VolumeColoringMode == BoundsMode.RelativeMaxVolume;
                    prp.SeparatorGroup = separatorGroup;
                    prp.Minimal = 1;
                    al.Add(prp);

                    // The label of the General item takes one format argument. It is the "lots"
                    // string when the instruments cache reports SupportRealSizeContracts, and the
                    // "real size" string otherwise. The other two items use fixed labels.
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.ShowSizeInLots", (int)this.marketDepthChartRender.ShowSizeInLots, (uint)DynProperty.PropertyTypes.ENUM, group);
                    prp.COMBOBOX_TYPE = DynProperty.COMBOBOX;
                    prp.ObjectVariants = new object[] { new ComboItem(Localizer.GetString("MDLotsMode.General", new string[] { AppContext2.AppContext.CurrentUser().GetInstrumentsCache().SupportRealSizeContracts() ? Localizer.GetString("MDLotsMode.General.lots" ) : Localizer.GetString("MDLotsMode.General.real size") }, null), (int)ScalperChart.MDLotsMode.General),
                            new ComboItem(Localizer.GetString("MDLotsMode.RealSize"), (int)ScalperChart.MDLotsMode.RealSize),
                            new ComboItem(Localizer.GetString("MDLotsMode.Lots"), (int)ScalperChart.MDLotsMode.Lots) };
                    prp.SeparatorGroup = separatorGroup;
                    prp.SortIndex = 5;
                    al.Add(prp);

                    // BoolNumeric packs the rounding checkbox and its precision into one
                    // NUMBER_WITH_CHECKBOX value, limited to whole numbers from 0 to 10.
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.RoundSizeWithPrecision", new BoolNumeric(marketDepthChartRender.RoundSizeWithPrecision, (double)marketDepthChartRender.RoundSizeWithPrecisionValue), (uint)DynProperty.PropertyTypes.NUMBER_WITH_CHECKBOX, group);
                    prp.Minimal = 0;
                    prp.Maximal = 10;
                    prp.DecimalPlaces = 0;
                    prp.Increment = 1;
                    prp.SortIndex = 6;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    prp = new DynProperty("panel.scalper.marketDepthChartRender.ShowVerticalGrid", marketDepthChartRender.ShowVerticalGrid, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                    prp.SeparatorGroup = separatorGroup;
                    prp.SortIndex = 7;
                    al.Add(prp);

                    if (!IsShowOrderPanelFunctionalityButtons)
                    {
                        // Order highlighting uses the same checkbox-plus-number form, with whole
                        // numbers from 0 to 10000. It is added only when the order-panel buttons
                        // are not shown.
                        prp = new DynProperty("panel.scalper.marketDepthChartRender.HighLightOrders", new BoolNumeric(marketDepthChartRender.HighlightOrders, (double)marketDepthChartRender.HighlightOrdersSize), (uint)DynProperty.PropertyTypes.NUMBER_WITH_CHECKBOX, group);
                        prp.Minimal = 0;
                        prp.Maximal = 10000;
                        prp.DecimalPlaces = 0;
                        prp.Increment = 1;
                        prp.SortIndex = 8;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);
                    }

                    // The spread prices and the reversed size bar are plain checkboxes in the
                    // first Level 2 separator group.
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.ShowPricesInSpread", marketDepthChartRender.ShowPricesInSpread, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                    prp.SortIndex = 9;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    prp = new DynProperty("panel.scalper.marketDepthChartRender.ReverseSizeBar", marketDepthChartRender.ReverseSizeBar, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                    prp.SortIndex = 10;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    if (!IsShowOrderPanelFunctionalityButtons)
                    {
                        // The Visible checkbox lists its five dependents. Each dependent starts
                        // enabled only when the renderer is visible, and none sets an
                        // EnabilityValue.
                        separatorGroup = "#1#property.Cumulative size";

                        prp = new DynProperty("panel.scalper.increaseVolumeIndicatorRenderer.Visible", increaseVolumeIndicatorRenderer.Visible, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                        prp.SortIndex = 0;
                        prp.AssignedProperty.Add("panel.scalper.increaseVolumeIndicatorRenderer.WidthPercent");
                        prp.AssignedProperty.Add("panel.scalper.increaseVolumeIndicatorRenderer.Asks");
                        prp.AssignedProperty.Add("panel.scalper.increaseVolumeIndicatorRenderer.Bids");
                        prp.AssignedProperty.Add("panel.scalper.increaseVolumeIndicatorRenderer.AskFullSumColor");
                        prp.AssignedProperty.Add("panel.scalper.increaseVolumeIndicatorRenderer.BidFullSumColor");
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);

                        // The width is a percentage limited to between 0 and 100.
                        prp = new DynProperty("panel.scalper.increaseVolumeIndicatorRenderer.WidthPercent", increaseVolumeIndicatorRenderer.WidthPercent, 0, group);
                        prp.SortIndex = 1;
                        prp.Enabled = increaseVolumeIndicatorRenderer.Visible;
                        prp.Minimal = 0;
                        prp.Maximal = 100;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);

                        prp = new DynProperty("panel.scalper.increaseVolumeIndicatorRenderer.Asks", increaseVolumeIndicatorRenderer.Asks.ToArgb(), (uint)DynProperty.PropertyTypes.ARGB_COLOR, group);
                        prp.SortIndex = 2;
                        prp.Enabled = increaseVolumeIndicatorRenderer.Visible;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);

                        prp = new DynProperty("panel.scalper.increaseVolumeIndicatorRenderer.Bids", increaseVolumeIndicatorRenderer.Bids.ToArgb(), (uint)DynProperty.PropertyTypes.ARGB_COLOR, group);
                        prp.SortIndex = 3;
                        prp.Enabled = increaseVolumeIndicatorRenderer.Visible;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);

                        // The ask and bid full-sum entries each pair the text color with the fill
                        // color, text first.
                        var askFullSumColor = new PairColor(increaseVolumeIndicatorRenderer.AskFullSumTextColor, increaseVolumeIndicatorRenderer.AskFullSumColor);
                        prp = new DynProperty("panel.scalper.increaseVolumeIndicatorRenderer.AskFullSumColor", askFullSumColor, (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                        prp.SortIndex = 4;
                        prp.Enabled = increaseVolumeIndicatorRenderer.Visible;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);

                        var bidFullSumColor = new PairColor(increaseVolumeIndicatorRenderer.BidFullSumTextColor, increaseVolumeIndicatorRenderer.BidFullSumColor);
                        prp = new DynProperty("panel.scalper.increaseVolumeIndicatorRenderer.BidFullSumColor", bidFullSumColor, (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                        prp.SortIndex = 5;
                        prp.Enabled = increaseVolumeIndicatorRenderer.Visible;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);
                    }

                    //coloring scheme
                    separatorGroup = "#2#property.Lvl 2 view";

                    // The ask, bid, best-ask and best-bid colors list {1, 0} as EnabilityValue.
                    // They start disabled when the coloring mode is StepByMaxVolume or
                    // RelativeMaxVolume. Their SortIndex values (1, 2, 3, 4, with Spreads at 5) do
                    // not follow the order in which they are added.
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.Asks", new PairColor(marketDepthChartRender.AskTextColor, marketDepthChartRender.AskBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                    prp.SortIndex = 1;
                    prp.EnabilityValue = new int[] { 1, 0 };
                    prp.Enabled = this.marketDepthChartRender.VolumeColoringMode != BoundsMode.StepByMaxVolume && this.marketDepthChartRender.VolumeColoringMode != BoundsMode.RelativeMaxVolume;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    prp = new DynProperty("panel.scalper.marketDepthChartRender.Bids", new PairColor(marketDepthChartRender.BidTextColor, marketDepthChartRender.BidBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                    prp.SortIndex = 2;
                    prp.EnabilityValue = new int[] { 1, 0 };
                    prp.Enabled = this.marketDepthChartRender.VolumeColoringMode != BoundsMode.StepByMaxVolume && this.marketDepthChartRender.VolumeColoringMode != BoundsMode.RelativeMaxVolume;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    // The spread colors have no enabling rule, so they stay editable in every
                    // coloring mode.
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.Spreads", new PairColor(marketDepthChartRender.SpreadTextColor, marketDepthChartRender.SpreadColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                    prp.SortIndex = 5;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    prp = new DynProperty("panel.scalper.marketDepthChartRender.BestAsk", new PairColor(marketDepthChartRender.BestAskTextColor, marketDepthChartRender.BestAskBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                    prp.SortIndex = 3;
                    prp.EnabilityValue = new int[] { 1, 0 };
                    prp.Enabled = this.marketDepthChartRender.VolumeColoringMode != BoundsMode.StepByMaxVolume && this.marketDepthChartRender.VolumeColoringMode != BoundsMode.RelativeMaxVolume;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    prp = new DynProperty("panel.scalper.marketDepthChartRender.BestBid", new PairColor(marketDepthChartRender.BestBidTextColor, marketDepthChartRender.BestBidBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                    prp.SortIndex = 4;
                    prp.EnabilityValue = new int[] { 1, 0 };
                    prp.Enabled = this.marketDepthChartRender.VolumeColoringMode != BoundsMode.StepByMaxVolume && this.marketDepthChartRender.VolumeColoringMode != BoundsMode.RelativeMaxVolume;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    separatorGroup = "#2#property.Additional";
                    // The hover style combines the hover flag, its style and its color into one
                    // ControlStyle with EnableEnabilityProperties false.
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.Hover", new ControlStyle(marketDepthChartRender.Hover, marketDepthChartRender.HoverStyle, marketDepthChartRender.HoverColor)
                    {
                        EnableEnabilityProperties = false
                    },
                        (uint)(DynProperty.PropertyTypes.HATCH_STYLE | DynProperty.PropertyTypes.PEN_STYLE), group)
                    {
                        SortIndex = 10
                    };
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    prp = new DynProperty("panel.scalper.marketDepthChartRender.Grid", this.marketDepthChartRender.Grid.ToArgb(), (uint)DynProperty.PropertyTypes.ARGB_COLOR, group);
                    prp.SortIndex = 11;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    separatorGroup = "#2#property.Coloring scheme";
                    // The volume text colors are added in both modes. The plus and minus order
                    // colors below are added only when the order-panel buttons are not shown.
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.VolumeAskTextColor", new PairColor(this.marketDepthChartRender.VolumeAskTextColor, this.marketDepthChartRender.VolumeAskBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                    prp.SortIndex = 4;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.VolumeBidTextColor", new PairColor(this.marketDepthChartRender.VolumeBidTextColor, this.marketDepthChartRender.VolumeBidBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                    prp.SortIndex = 5;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);
                    if (!IsShowOrderPanelFunctionalityButtons)
                    {
                        prp = new DynProperty("panel.scalper.marketDepthChartRender.PlusOrderTextColor", new PairColor(this.marketDepthChartRender.PlusOrderTextColor, this.marketDepthChartRender.PlusOrderBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                        prp.SortIndex = 6;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);
                        prp = new DynProperty("panel.scalper.marketDepthChartRender.MinusOrderTextColor", new PairColor(this.marketDepthChartRender.MinusOrderTextColor, this.marketDepthChartRender.MinusOrderBackColor), (uint)DynProperty.PropertyTypes.PAIR_COLOR, group);
                        prp.SortIndex = 7;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);
                    }
                    // The maximum-volume backgrounds are single ARGB colors rather than pairs.
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.MaxVolumeAskBackgroundColor", this.marketDepthChartRender.MaxVolumeAskBackgroundColor.ToArgb(), (uint)DynProperty.PropertyTypes.ARGB_COLOR, group);
                    prp.SortIndex = 8;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);
                    prp = new DynProperty("panel.scalper.marketDepthChartRender.MaxVolumeBidBackgroundColor", this.marketDepthChartRender.MaxVolumeBidBackgroundColor.ToArgb(), (uint)DynProperty.PropertyTypes.ARGB_COLOR, group);
                    prp.SortIndex = 9;
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);


                    // marker settings
                    separatorGroup = "#2#property.Trading";
                    // Entries supplied by the marker drawer are changed in place. Any entry not in
                    // "property.hidden" moves to the current group. Every entry, hidden or not,
                    // gets the "#2#property.Trading" separator. The whole list is then appended.
                    if (orderMarkerDrawer != null)
                    {
                        ArrayList markerProps = orderMarkerDrawer.Properties;
                        foreach (DynProperty markerProp in markerProps)
                        {
                            if (markerProp.Group != "property.hidden")
                            {
                                markerProp.Group = group;
                            }
                            markerProp.SeparatorGroup = separatorGroup;
                        }
                        al.AddRange(markerProps);
                    }

                    // Both pen-style entries set SingleAssociation. Their BottomTopAssociation
                    // comes from PositionPriceLine for this entry and from OrderPriceLine for the
                    // next.
                    prp = new DynProperty("property.PositionPenStyle", new ControlStyle(marketDepthChartRender.PositionEndLine, marketDepthChartRender.PositionLLineColor, marketDepthChartRender.PositionLLineHatch)
                    {
                        EnableEnabilityProperties = true,
                        BottomTopAssociation = marketDepthChartRender.PositionPriceLine,
                        SingleAssociation = true
                    }, (uint)(DynProperty.PropertyTypes.HATCH_STYLE | DynProperty.PropertyTypes.PEN_STYLE), group)
                    {
                        SortIndex = 10
                    };
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);

                    prp = new DynProperty("property.OrderPenStyle", new ControlStyle(marketDepthChartRender.PositionEndLine, marketDepthChartRender.OrderLLineColor, marketDepthChartRender.OrderLLineHatch)
                    {
                        EnableEnabilityProperties = true,
                        BottomTopAssociation = marketDepthChartRender.OrderPriceLine,
                        SingleAssociation = true
                    }, (uint)(DynProperty.PropertyTypes.HATCH_STYLE | DynProperty.PropertyTypes.PEN_STYLE), group)
                    {
                        SortIndex = 10
                    };
                    prp.SeparatorGroup = separatorGroup;
                    al.Add(prp);
                    if (!IsShowOrderPanelFunctionalityButtons)
                    {
                        // impulse indicator settings
                        group = "property.Impulse indicator";
                        // Each impulse configuration takes a block of ten sort slots.
                        // Configuration i uses 10i, 10i+1 and 10i+2, so i = 1 gives 10, 11 and 12.
                        // Keys use i + 1, so the first configuration's keys end in "1".
                        for (int i = 0; i < scalperCfg.ImpulseConfigurations.Length; i++)
                        {
                            prp = new DynProperty("property.SymbolEnabled" + (i + 1), scalperCfg.ImpulseConfigurations[i].IsEnabled, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                            prp.SortIndex = 0 + i * 10;
                            prp.AssignedProperty.Add("property.BarMaxVolume" + (i + 1));
                            prp.AssignedProperty.Add("property.Symbol" + (i + 1));
                            al.Add(prp);

                            // When HandlerImpulse is null, the symbol entry holds a null value
                            // instead of an instrument description.
                            var instrumentDescription = (scalperCfg.ImpulseConfigurations[i].HandlerImpulse != null) ? scalperCfg.ImpulseConfigurations[i].HandlerImpulse.InstrumentDescription : null;
                            prp = new DynProperty("property.Symbol" + (i + 1), instrumentDescription, (uint)DynProperty.PropertyTypes.SYMBOL, group);
                            prp.SortIndex = 1 + i * 10;
                            prp.Enabled = scalperCfg.ImpulseConfigurations[i].IsEnabled;
                            prp.EnabilityValue = true;

                            al.Add(prp);
                            // Enabled and EnabilityValue are assigned twice, and the later pair
                            // wins. The volume entry therefore starts enabled only when the
                            // configuration's IsEnabled is true.
                            prp = new DynProperty("property.BarMaxVolume" + (i + 1), scalperCfg.ImpulseConfigurations[i].VolumeWrapper, (uint)DynProperty.PropertyTypes.INTEGER, group);
                            prp.SortIndex = 2 + i * 10;
                            prp.Minimal = 1;
                            prp.Increment = 1;
                            prp.DecimalPlaces = 0;
                            prp.Enabled = graphicalModel.ShowHover;
                            prp.EnabilityValue = graphicalModel.ShowHover;
                            prp.Enabled = scalperCfg.ImpulseConfigurations[i].IsEnabled;
                            prp.EnabilityValue = true;
                            al.Add(prp);
                        }

                        // appearence
                        separatorGroup = "#1#property.Appearence";
                        // The appearance and color entries read only ImpulseConfigurations[0], so
                        // this block needs at least one configuration; an empty array throws here.
                        // SortIndex 40 and up stays after the per-configuration entries while
                        // there are at most four configurations (i = 3 uses 30 to 32).
                        prp = new DynProperty("property.Mode", (int)scalperCfg.ImpulseConfigurations[0].ImpulseType, DynProperty.PropertyTypes.ENUM, group);
                        prp.SortIndex = 40;
                        prp.SeparatorGroup = separatorGroup;
                        prp.ObjectVariants = new List<ComboItem>() {
                            new ComboItem(Localizer.GetString("enum.ImpulseIndicatorType." + ImpulseIndicatorType.ByVolume.ToString()), (int)ImpulseIndicatorType.ByVolume ),
                            new ComboItem(Localizer.GetString("enum.ImpulseIndicatorType." + ImpulseIndicatorType.ByAmount.ToString()), (int) ImpulseIndicatorType.ByAmount),
                        }.ToArray();

                        al.Add(prp);
                        // The cast binds to Period before the integer division, so the value is
                        // truncated. For example, 2500 becomes 2 and 999 becomes 0, although the
                        // editor's minimum is 1.
                        prp = new DynProperty("property.TimeInterval, s", (int)scalperCfg.ImpulseConfigurations[0].Period / 1000, 0, group);
                        prp.SortIndex = 41;
                        prp.Minimal = 1;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);

                        // The bar height is a percentage limited to between 1 and 100.
                        prp = new DynProperty("property.BarHeight, %", scalperCfg.ImpulseConfigurations[0].HeightWrapper, 0, group);
                        prp.SortIndex = 42;
                        prp.Minimal = 1;
                        prp.Maximal = 100;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);

                        separatorGroup = "#2#property.Colors";
                        // The four bar colors restart SortIndex at 0 within their own
                        // "#2#property.Colors" separator.
                        prp = new DynProperty("property.BuyBar", scalperCfg.ImpulseConfigurations[0].NoUpsideColor.ToArgb(), (uint)DynProperty.PropertyTypes.ARGB_COLOR, group);
                        prp.SortIndex = 0;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);

                        prp = new DynProperty("property.BuyBarOverflow", scalperCfg.ImpulseConfigurations[0].OverflowUpSideColor.ToArgb(), (uint)DynProperty.PropertyTypes.ARGB_COLOR, group);
                        prp.SortIndex = 1;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);
                        prp = new DynProperty("property.SellBar", scalperCfg.ImpulseConfigurations[0].NeDownSideColor.ToArgb(), (uint)DynProperty.PropertyTypes.ARGB_COLOR, group);
                        prp.SortIndex = 2;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);
                        prp = new DynProperty("property.SellBarOverflow", scalperCfg.ImpulseConfigurations[0].OverflowDownSideColor.ToArgb(), (uint)DynProperty.PropertyTypes.ARGB_COLOR, group);
                        prp.SortIndex = 3;
                        prp.SeparatorGroup = separatorGroup;
                        al.Add(prp);

                        // overlay settings
                        group = "property.Overlay indicator";
                        for (int i = 0; i < scalperCfg.OverlayConfigurations.Length; i++)
                        {
                            // Each overlay gets its own separator, "#i#property.Overlay i+1". Its
                            // visibility checkbox lists the symbol, data type and style entries as
                            // dependents, and all three start enabled only when that overlay's
                            // IsEnabled is true.
                            separatorGroup = $"#{i}#property.Overlay {i + 1}";
                            prp = new DynProperty("property.OverlayVisible" + (i + 1), scalperCfg.OverlayConfigurations[i].IsEnabled, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                            prp.SortIndex = 0 + i * 10;
                            prp.AssignedProperty.Add("property.OverlaySymbol" + (i + 1));
                            prp.AssignedProperty.Add("property.OverlayDataType" + (i + 1));
                            prp.AssignedProperty.Add("property.OverlayStyle" + (i + 1));
                            prp.SeparatorGroup = separatorGroup;
                            prp.PropertyComment = Localizer.GetString("panel.scalper.OverlayVisible");
                            al.Add(prp);

                            var instrumentDescription = (scalperCfg.OverlayConfigurations[i].HandlerOverlay != null) ? scalperCfg.OverlayConfigurations[i].HandlerOverlay.InstrumentDescription : null;
                            prp = new DynProperty("property.OverlaySymbol" + (i + 1), instrumentDescription, (uint)DynProperty.PropertyTypes.SYMBOL, group);
                            prp.SortIndex = 1 + i * 10;
                            prp.SeparatorGroup = separatorGroup;
                            prp.Enabled = scalperCfg.OverlayConfigurations[i].IsEnabled;
                            prp.EnabilityValue = true;
                            prp.PropertyComment = Localizer.GetString("panel.scalper.OverlaySymbol");
                            al.Add(prp);

                            // The data type uses AlgorithmWrapper as its value. The selected item
                            // is the one whose int matches it.
                            prp = new DynProperty("property.OverlayDataType" + (i + 1), scalperCfg.OverlayConfigurations[i].AlgorithmWrapper, DynProperty.PropertyTypes.ENUM, group);
                            prp.SortIndex = 2 + i * 10;
                            prp.ObjectVariants = new List<ComboItem>() {
                                new ComboItem(Localizer.GetString("property.Bid"), 1),
                                new ComboItem(Localizer.GetString("property.Ask"), 1000),
                                new ComboItem(Localizer.GetString("property.Last"), 4)
                            }.ToArray();
                            prp.SeparatorGroup = separatorGroup;
                            prp.Enabled = scalperCfg.OverlayConfigurations[i].IsEnabled;
                            prp.EnabilityValue = true;
                            prp.PropertyComment = Localizer.GetString("panel.scalper.OverlayDataType");
                            al.Add(prp);

                            prp = new DynProperty("property.OverlayStyle" + (i + 1), new ControlStyle(scalperCfg.OverlayConfigurations[i].TextColor, scalperCfg.OverlayConfigurations[i].HatchStyle, scalperCfg.OverlayConfigurations[i].HatchColor)
                            {
                                EnableEnabilityProperties = false,
                                BottomTopAssociation = true
                            }, (uint)(DynProperty.PropertyTypes.HATCH_STYLE | DynProperty.PropertyTypes.PEN_STYLE), group)
                            {
                                SortIndex = 3 + i * 10
                            };
                            prp.SeparatorGroup = separatorGroup;
                            prp.Enabled = scalperCfg.OverlayConfigurations[i].IsEnabled;
                            prp.EnabilityValue = true;
                            prp.PropertyComment = Localizer.GetString("panel.scalper.OverlayStyle");
                            al.Add(prp);
                        }

                        // Unlike the impulse block, these shared overlay settings are guarded by a
                        // length check before reading configuration 0, so with no overlays they
                        // are simply left out.
                        separatorGroup = "#5#property.Overlays";
                        if (scalperCfg.OverlayConfigurations.Length > 0)
                        {
                            // The shift is limited to between 1 and 10 and the right margin to
                            // between 0 and 50. Each is read from the first overlay only.
                            prp = new DynProperty("property.OverlayShift", scalperCfg.OverlayConfigurations[0].ShiftPriceLine, 0, group);
                            prp.SortIndex = 44;
                            prp.SeparatorGroup = separatorGroup;
                            prp.Minimal = 1;
                            prp.Maximal = 10;
                            prp.SeparatorGroup = separatorGroup;
                            prp.PropertyComment = Localizer.GetString("panel.scalper.OverlayShift");
                            al.Add(prp);

                            prp = new DynProperty("property.PriceMarkerVisible", scalperCfg.OverlayConfigurations[0].PriceMarkerVisible, (uint)DynProperty.PropertyTypes.BOOL_AS_CHECKBOX, group);
                            prp.SortIndex = 45;
                            prp.SeparatorGroup = separatorGroup;
                            prp.PropertyComment = Localizer.GetString("property.PriceMarkerVisible");
                            al.Add(prp);

                            prp = new DynProperty("property.RightMarginPercent", scalperCfg.OverlayConfigurations[0].RightMarginPercent, 0, group);
                            prp.SortIndex = 46;
                            prp.SeparatorGroup = separatorGroup;
                            prp.Minimal = 0;
                            prp.Maximal = 50;
                            prp.SeparatorGroup = separatorGroup;
                            prp.PropertyComment = Localizer.GetString("property.RightMarginPercent");
                            al.Add(prp);
                        }
                    }
                }
                // The hidden entries record the serialized symbol, the depth-chart width and the
                // account login. The first two are added only when ActiveInstrument is set, and
                // the login only when ActiveAccount is set.
                if (ActiveInstrument != null)
                {
                    al.Add(new DynProperty("symbol", ActiveInstrument.InstrumentDescription.Serialize(), (uint)DynProperty.PropertyTypes.STRING, "property.hidden"));
                }
                if (ActiveInstrument != null)
                {
                    al.Add(new DynProperty("MARKET_DEPTH_CHART_WIDTH", marketDepthChart.Width, 0, "property.hidden"));
                }
                if (ActiveAccount != null)
                {
                    prp = new DynProperty("account", ActiveAccount.AccountLogin, (uint)DynProperty.PropertyTypes.STRING, "property.hidden");
                    al.Add(prp);
                }

                // Returns the assembled list. Callers get a new ArrayList each time.
                return al;
            }
            set
            {
            }
        }
    }
}
