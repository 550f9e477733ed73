/*
 * Presents one Paper as a row of a quick table with 35 fixed columns plus any extra columns held
 * by the base item. Column metadata comes from two static arrays indexed by column number.
 * getValue produces the raw typed value for a column, and getColumnLabel calls it and turns that
 * value into display text. The constructor that takes a paper subscribes to the paper's change
 * events and, when present, its position's trailing-stop events; each notification is forwarded
 * through fireUpdate to every registered IItemListener. Detach removes those subscriptions and
 * should run before the item is discarded.
 */
using HotKeys;
using AccountsPanel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using Contracts;
using Localization;
using Calendar;
using OptionTrading;

namespace App.Assets
{
    class OptionBasketItem : ItemBase, IQuickTableItem
    {
        /// <summary>
        /// Registered row observers; addItemListener keeps this free of duplicates and fireUpdate
        /// notifies them in insertion order.
        /// </summary>
        private List<IItemListener> listeners;
        /// <summary>
        /// Sort/compare type per column, parallel to columns: entry i applies to column i, and both
        /// arrays hold 35 entries. Columns past the end fall back to DECIMAL in GetDataType.
        /// </summary>
        private static QuickTableComparingType[] comparingTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.STRING,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DATE,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.STRING,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.STRING,
            QuickTableComparingType.PERCENTAGE,
            QuickTableComparingType.PERCENTAGE,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DATE,
            QuickTableComparingType.PERCENTAGE,
            QuickTableComparingType.STRING,
            QuickTableComparingType.STRING,
            QuickTableComparingType.STRING,
            QuickTableComparingType.STRING,
            QuickTableComparingType.STRING,
            QuickTableComparingType.DATE,
            QuickTableComparingType.STRING,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.STRING,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.STRING,
            QuickTableComparingType.DECIMAL,
            QuickTableComparingType.DECIMAL
        };
        /// <summary>
        /// Shared column definitions whose first argument is the localization key of the header.
        /// The position of each entry is the column index used by getValue, getColumnLabel and
        /// GetColumnParams, so inserting or reordering entries shifts every switch case and the
        /// parallel comparingTypes entry.
        /// </summary>
        private static ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("OptionBasketitem.Side", 40, ColumnAlignment.LEFT, false, true, true, false, false, 0.0, 30, ColumnFormat.SIDE, true),
            new ColumnParams("OptionBasketitem.Strike", 40, ColumnAlignment.RIGHT, false, true, true, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Date", 40, ColumnAlignment.CENTER, false, true, true, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Amount", 40, ColumnAlignment.RIGHT, false, true, true, false, false, 0.0, 30, ColumnFormat.INTEGER_WITH_SEPARATOR, true),
            new ColumnParams("OptionBasketitem.OrderType", 40, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Price", 40, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.StopPrice", 60, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.TIF", 40, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("panel.BasketOrder.SL_offset", 40, ColumnAlignment.RIGHT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("panel.BasketOrder.TP_offset", 40, ColumnAlignment.RIGHT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Delta", 40, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Gamma", 40, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Vega", 40, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Theta", 40, ColumnAlignment.RIGHT, true, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Int rate", 40, ColumnAlignment.RIGHT, false, false, false, true, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.IV", 40, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Fee", 40, ColumnAlignment.RIGHT, false, false, false, false, false, 0.0, 30, ColumnFormat.DECIMAL, true),
            new ColumnParams("OptionBasketitem.UnderlierDate", 40, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.DayToExpire", 40, ColumnAlignment.LEFT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Type", 40, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Analyze", 40, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Send", 40, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Remove", 40, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Symbol", 40, ColumnAlignment.LEFT, false, true, true, false, false, 0.0, 30, ColumnFormat.SYMBOL, true),
            new ColumnParams("OptionBasketitem.ManualDate", 90, ColumnAlignment.LEFT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("panel.BasketOrder.TrailingStop", 70, ColumnAlignment.LEFT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("panel.BasketOrder.SL_absolute", 70, ColumnAlignment.LEFT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("panel.BasketOrder.TP_absolute", 70, ColumnAlignment.LEFT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.Link", 40, ColumnAlignment.LEFT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("panel.BasketOrder.Offset", 40, ColumnAlignment.RIGHT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.CurrentPrice", 40, ColumnAlignment.RIGHT, false, true, false, false, false, 0.0, 30, ColumnFormat.STRING_WITH_STYLE, true),
            new ColumnParams("OptionBasketitem.Rho", 40, ColumnAlignment.RIGHT, true, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("OptionBasketitem.ProductType", 40, ColumnAlignment.LEFT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("panel.BasketOrder.SLL_Offset", 40, ColumnAlignment.RIGHT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true),
            new ColumnParams("panel.BasketOrder.SLL_Price", 70, ColumnAlignment.RIGHT, false, false, false, false, false, 0.0, 30, ColumnFormat.STRING, true)
        };
        /// <summary>
        /// Source of every row value; null after Detach or when built with the parameterless
        /// constructor.
        /// </summary>
        private Paper paper;
        private OptionTrader optionTrader;
        private object logicModule;
        /// <summary>
        /// Raw header keys read by GetHeaderValue; both constructors set it to an empty array.
        /// </summary>
        private string[] headers;
        private bool showHeaderRow = false;
        /// <summary>
        /// Builds an item with no paper, so only members that null-check paper
        /// (GetCurrentInstrument and getValue columns 23, 28, 30 and 32) work on it.
        /// </summary>
        public OptionBasketItem() : base(null)
        {
            this.listeners = new List<IItemListener>();
            this.logicModule = AppContext2.AppContext.CurrentUser().DefaultLogicModule;
            this.headers = new string[0];
        }

        /// <summary>
        /// Wires the item to its paper. The position is cast to Order, so a position of any other
        /// type throws InvalidCastException here.
        /// </summary>
        public OptionBasketItem(Paper pos, OptionTrader optionTrader) : base(null)
        {
            this.listeners = new List<IItemListener>();
            this.logicModule = AppContext2.AppContext.CurrentUser().DefaultLogicModule;
            this.headers = new string[0];
            this.paper = pos;
            this.optionTrader = optionTrader;
            if (this.paper != null)
            {
                // Subscribes before the CheckedState assignment below, so later price and balance
                // changes refresh the row.
                this.paper.Events.addItemPrAndBalanceListener(new PaperChangedHandler(this.OnPaperChanged));
                if (this.paper.Position != null)
                {
                    ((Order)this.paper.Position).addItemTrailingStopListener(new EventHandler(this.OnTrailingStopChanged));
                }
                // Goes through the CheckedState setter, which writes the same Analyze value back
                // to the paper and fires an update; no listeners exist yet, so nothing is
                // notified.
                this.CheckedState = (this.paper.Analyze ? CheckState.Checked : CheckState.Unchecked);
            }
        }

        /// <summary>
        /// Any trailing-stop change on the position refreshes the whole row, since columns 8, 25
        /// and 33 depend on it.
        /// </summary>
        private void OnTrailingStopChanged(object sender, EventArgs e)
        {
            this.fireUpdate();
        }

        /// <summary>
        /// The handler can be raised for papers other than this one, so it filters by reference.
        /// The byQuote flag is not used; every change for this paper refreshes the row.
        /// </summary>
        private void OnPaperChanged(Paper paper, bool byQuote)
        {
            if (paper == this.paper)
            {
                this.fireUpdate();
            }
        }

        /// <summary>
        /// Null-conditional, so it returns null instead of throwing when no paper is attached.
        /// </summary>
        public override Instrument2 GetCurrentInstrument()
        {
            return this.paper?.getCurrentInstrument();
        }

        /// <summary>
        /// Unsubscribes from the paper and its position, then drops the paper. The shared paper keeps
        /// its position. After this call, any member that dereferences paper will throw.
        /// </summary>
        public void Detach()
        {
            if (this.paper != null)
            {
                // A new delegate over the same instance method compares equal to the one added in
                // the constructor under .NET delegate equality, which lets removal match it.
                this.paper.Events.removeItemPrAndBalanceListener(new PaperChangedHandler(this.OnPaperChanged));
                if (this.paper.Position != null)
                {
                    ((Order)this.paper.Position).removeItemTrailingStopListener(new EventHandler(this.OnTrailingStopChanged));
                }
                this.paper = null;
            }
        }

        /// <summary>
        /// Columns beyond the static array, such as the base item's extra columns, compare as
        /// DECIMAL.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < OptionBasketItem.comparingTypes.Length)
            {
                return OptionBasketItem.comparingTypes[columnIndex];
            }
            return QuickTableComparingType.DECIMAL;
        }

        /// <summary>
        /// Reads and writes paper.Analyze directly, so the check box always mirrors the paper.
        /// Setting it notifies listeners even when the value does not change.
        /// </summary>
        public override CheckState CheckedState
        {
            get
            {
                if (!this.paper.Analyze)
                {
                    return CheckState.Unchecked;
                }
                return CheckState.Checked;
            }
            set
            {
                this.paper.Analyze = (value == CheckState.Checked);
                this.fireUpdate();
            }
        }

        /// <summary>
        /// Row identity is the paper's Id, so two items over the same paper share an id.
        /// </summary>
        public string ItemId => this.paper.Id;

        public int ColumnCount()
        {
            return OptionBasketItem.columns.Length;
        }

        /// <summary>
        /// Adding a listener that is already registered does nothing, so it is notified only once
        /// per update.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!this.listeners.Contains(listener))
            {
                this.listeners.Add(listener);
            }
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (this.listeners.Contains(listener))
            {
                this.listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Count is read on each pass, so a listener added during notification is also called in
        /// the same pass.
        /// </summary>
        public virtual void fireUpdate()
        {
            for (int i = 0; i < this.listeners.Count; i++)
            {
                this.listeners[i].updateItem(this);
            }
        }

        /// <summary>
        /// Returns the typed value of one column; getColumnLabel relies on these types, for example
        /// casting columns 5, 6 and 10 to double. Extra columns from the base item are served
        /// first, and unknown indices, including column 22, fall to the default and return an empty
        /// string.
        /// </summary>
        public object getValue(int column)
        {
            if (column >= OptionBasketItem.columns.Length && this.extraValues.ContainsKey(column))
            {
                return this.extraValues[column];
            }
            switch (column)
            {
                // Without a position the side comes from the localized BuySell label; with one,
                // the Order formats its own side.
                case 0:
                    if (this.paper.Position == null)
                    {
                        return Localizer.GetString("general.trading." + EdLang.getBuySellLabel(this.paper.BuySell));
                    }
                    return ((Order)this.paper.Position).formatSide(false, true, this.DateFormatter);
                case 1:
                    return this.paper.StrikePrice;
                case 2:
                    return this.paper.ExpDate;
                // Signed amount. A BuySell of 10000 gives +1 and anything else gives −1. In UNITS
                // view outside lobby mode, lots are converted with decimal math: Amount 2 with
                // LotSize 100 becomes 200.0, then 200 or −200 by sign. In lobby mode the lot count
                // is kept.
                case 3:
                    {
                        int num = (this.paper.BuySell == 10000) ? 1 : (-1);
                        if (Utils.AmountView == ViewAmountType.UNITS && this.paper.getCurrentInstrument() != null)
                        {
                            return (double)(AppContext2.AppContext.CurrentUser().getTradingMode().isLobby() ? this.paper.Amount : ((double)((decimal)this.paper.Amount * (decimal)this.paper.getCurrentInstrument().LotSize))) * (double)num;
                        }
                        return num * this.paper.Amount;
                    }
                // Order types −1 and 0 show no label. Otherwise the capital order type takes
                // priority and the paper's own type is the fallback.
                case 4:
                    if (this.paper.OrderType == -1 || this.paper.OrderType == 0)
                    {
                        return "";
                    }
                    int? num2 = this.paper.getCapitalOrderType();
                    return OrderFormatter.GetLabel(num2.HasValue ? num2.GetValueOrDefault() : this.paper.OrderType, null);
                // Order types 10031 and 10073 show no limit price. For type 10034, Price is used
                // as a tick count applied to the current ask when BuySell is 10000 and to the bid
                // otherwise, negated in the second case. A missing or non-positive quote yields
                // 0.0.
                case 5:
                    if (this.paper.OrderType == 10031 || this.paper.OrderType == 10073)
                    {
                        return 0.0;
                    }
                    if (this.paper.OrderType == 10034)
                    {
                        double prevPrice = (this.paper.BuySell == 10000) ? this.paper.getCurrentInstrument().Level1.getAsk(this.paper.Account) : this.paper.getCurrentInstrument().Level1.getBid(this.paper.Account);
                        if (prevPrice <= 0.0)
                        {
                            return 0.0;
                        }
                        decimal newTicks = (decimal)((this.paper.BuySell != 10000) ? (-1) : 1) * (decimal)this.paper.Price;
                        return (double)this.paper.getCurrentInstrument().CalculatePrice(prevPrice, newTicks, false);
                    }
                    return this.paper.Price;
                // For 10073 the paper's Price is shown in this column. For 10034, Price is scaled
                // by PointSize in POINTS mode, so 5 with PointSize 0.01 gives 0.05. Other types
                // show StopPrice only when the capital order is price-based; an unknown answer
                // (null) counts as price-based.
                case 6:
                    if (this.paper.OrderType == 10031)
                    {
                        return 0.0;
                    }
                    if (this.paper.OrderType == 10073)
                    {
                        return this.paper.Price;
                    }
                    if (this.paper.OrderType == 10034)
                    {
                        return this.paper.Price * ((Utils.OffsetMode == OffsetModeView.POINTS && this.paper.Instrument != null) ? this.paper.Instrument.PointSize : 1.0);
                    }
                    OrderType2 capitalOrder = AppContext2.AppContext.CurrentUser().DefaultLogicModule.CapitalConnection.getCapitalOrder(this.paper.OrderType);
                    if (capitalOrder != null && (capitalOrder.isPriceBased() ?? true))
                    {
                        return this.paper.StopPrice;
                    }
                    return 0.0;
                // TIF 0 shows nothing; other values map to a localized property label.
                case 7:
                    if (this.paper.TIF == 0)
                    {
                        return "";
                    }
                    return Localizer.GetString("property." + EdLang.getOrderTifTypeLabel(this.paper.TIF));
                // Offset columns 8, 33 and 9 share one rule: multiply by PointSize only in POINTS
                // mode with an instrument present, otherwise use the raw offset.
                case 8:
                    return this.paper.getStopLossOffset() * ((Utils.OffsetMode == OffsetModeView.POINTS && this.paper.Instrument != null) ? this.paper.Instrument.PointSize : 1.0);
                case 33:
                    return this.paper.getStopLimitOffset() * ((Utils.OffsetMode == OffsetModeView.POINTS && this.paper.Instrument != null) ? this.paper.Instrument.PointSize : 1.0);
                case 9:
                    return this.paper.getTakeProfitOffset() * ((Utils.OffsetMode == OffsetModeView.POINTS && this.paper.Instrument != null) ? this.paper.Instrument.PointSize : 1.0);
                case 10:
                    return this.paper.Delta;
                case 11:
                    return this.paper.Gamma;
                case 12:
                    return this.paper.Vega;
                case 13:
                    return this.paper.Theta;
                case 14:
                    return this.paper.getInterestRate();
                case 15:
                    return this.paper.ImpliedVolatility;
                // A paper without a position has no fee and shows 0.0. A position's fee is
                // negated, and a null fee stays null, which getColumnLabel turns into an empty
                // cell.
                case 16:
                    if (this.paper.Position == null)
                    {
                        return 0.0;
                    }
                    double? num3 = this.paper.Position.getFee(true);
                    return (!num3.HasValue) ? ((double?)null) : (-num3.GetValueOrDefault());
                // Only a futures underlier has a date; otherwise DateTime.MinValue is returned,
                // and getColumnLabel blanks it because its year is 1.
                case 17:
                    if (this.paper.getUnderlayingInstrument() != null && this.paper.getUnderlayingInstrument().isFutureSymbol())
                    {
                        return this.paper.getUnderlayingInstrument().ExpDate;
                    }
                    return DateTime.MinValue;
                // Negative day counts are clamped to 0; calcDaysToExpire is evaluated twice when
                // non-negative.
                case 18:
                    if (this.paper.calcDaysToExpire() >= 0)
                    {
                        return this.paper.calcDaysToExpire();
                    }
                    return 0;
                case 19:
                    if (this.paper.Position == null)
                    {
                        return Localizer.GetString("OptionBasketitem.Paper");
                    }
                    return Localizer.GetString("OptionBasketitem.Position");
                case 20:
                    return this.paper.Analyze;
                case 21:
                    return this.paper.canSend();
                case 23:
                    if (this.paper == null || this.paper.Instrument == null || this.paper.getCurrentInstrument() == null)
                    {
                        return "";
                    }
                    return this.paper.getCurrentInstrument().ShortName;
                // The manual date applies only to order type 10070; other types return
                // DateTime.MinValue.
                case 24:
                    if (this.paper.OrderType == 10070)
                    {
                        return this.paper.ManualDate;
                    }
                    return DateTime.MinValue;
                case 25:
                    return this.paper.hasTrailingStop();
                // In point-offset mode the offset decides whether a stop loss exists, otherwise
                // the absolute price does. In both cases the absolute price is returned, and NaN
                // means no stop loss.
                case 26:
                    if (((!this.UsePointOffsets) ? double.IsNaN(this.paper.getStopLossPrice()) : double.IsNaN(this.paper.getStopLossOffset())))
                    {
                        return double.NaN;
                    }
                    return this.paper.getStopLossPrice();
                case 34:
                    if (((!this.UsePointOffsets) ? double.IsNaN(this.paper.getStopLimitPrice()) : double.IsNaN(this.paper.getStopLimitOffset())))
                    {
                        return double.NaN;
                    }
                    return this.paper.getStopLimitPrice();
                // Unlike columns 26 and 34, this check uses only the global points mode, not
                // UsePointOffsets, to choose between offset and price.
                case 27:
                    if (((!Utils.isPointsOffsetMode()) ? double.IsNaN(this.paper.getTakeProfitPrice()) : double.IsNaN(this.paper.getTakeProfitOffset())))
                    {
                        return double.NaN;
                    }
                    return this.paper.getTakeProfitPrice();
                // Non-linkable papers show nothing; the four known linking types map to localized
                // labels and any other value shows nothing.
                case 28:
                    if (this.paper != null)
                    {
                        if (!this.paper.isLinkable())
                        {
                            return "";
                        }
                        if (this.paper.getLinkingType() == Paper.LinkingTypes.NONE)
                        {
                            return Localizer.GetString("enum.LinkingTypes.None");
                        }
                        if (this.paper.getLinkingType() == Paper.LinkingTypes.LAST)
                        {
                            return Localizer.GetString("enum.LinkingTypes.Last");
                        }
                        if (this.paper.getLinkingType() == Paper.LinkingTypes.BID)
                        {
                            return Localizer.GetString("enum.LinkingTypes.Bid");
                        }
                        if (this.paper.getLinkingType() == Paper.LinkingTypes.ASK)
                        {
                            return Localizer.GetString("enum.LinkingTypes.Ask");
                        }
                        return "";
                    }
                    return "";
                // The link offset is shown only when linking is active and the order type is none
                // of 10031, 10033, 10060, 10076 or 10034; it is scaled by PointSize like the other
                // offsets.
                case 29:
                    if (this.paper.OrderType != 10031 && this.paper.OrderType != 10033 && this.paper.OrderType != 10060 && this.paper.OrderType != 10076 && this.paper.OrderType != 10034 && this.paper.getLinkingType() != Paper.LinkingTypes.NONE)
                    {
                        return this.paper.getLinkOffset() * ((Utils.OffsetMode == OffsetModeView.POINTS && this.paper.Instrument != null) ? this.paper.Instrument.PointSize : 1.0);
                    }
                    return 0.0;
                case 30:
                    return this.paper?.getCurrentPrice() ?? 0.0;
                case 31:
                    return this.paper.Rho;
                case 32:
                    return this.paper?.ProductType ?? ProductType.Undefined;
                default:
                    return "";
            }
        }

        /// <summary>
        /// True in global points mode, for order types 10034 and 10076, or whenever the paper has a
        /// trailing stop.
        /// </summary>
        public bool UsePointOffsets => Utils.isPointsOffsetMode() || this.paper.OrderType == 10034 || this.paper.OrderType == 10076 || this.paper.hasTrailingStop();

        /// <summary>
        /// Same test as UsePointOffsets without the trailing-stop case; it governs the take-profit
        /// columns 9 and 27.
        /// </summary>
        public bool UsePointPrices => Utils.isPointsOffsetMode() || this.paper.OrderType == 10034 || this.paper.OrderType == 10076;

        /// <summary>
        /// Converts a column's value into display text, returning the raw value through o. The
        /// checks run in sequence, and several columns (8, 9, 25, 26, 33, 34) pass one check and
        /// fall through to a later one, so the order of the if blocks matters. Anything not handled
        /// ends at o.ToString().
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            if (column >= OptionBasketItem.columns.Length && this.extraLabels.ContainsKey(column))
            {
                o = this.extraValues[column];
                return this.extraLabels[column];
            }
            o = this.getValue(column);
            // Strike is cast to double, so getValue must keep returning a boxed double for column
            // 1.
            if (column == 1)
            {
                if (this.paper != null && this.paper.Instrument != null)
                {
                    return this.paper.Instrument.formatPrice((double)o, true);
                }
                return o.ToString();
            }
            // Year 1 (DateTime.MinValue) and year 1900 are treated as "no date" and shown blank.
            if (column == 2 || column == 17)
            {
                if (((DateTime)o).Year == 1 || ((DateTime)o).Year == 1900)
                {
                    return "";
                }
                return Utils.formatDate((DateTime)o);
            }
            // The sign prefix follows the same BuySell test as getValue. In UNITS view the
            // converted amount is formatted by the instrument's data cache, which requires the
            // current instrument to be a CachedInstrument.
            if (column == 3)
            {
                string text = (this.paper.BuySell == 10000) ? "+" : "-";
                if (Utils.AmountView == ViewAmountType.UNITS && this.paper.getCurrentInstrument() != null)
                {
                    double num = AppContext2.AppContext.CurrentUser().getTradingMode().isLobby() ? this.paper.Amount : ((double)((decimal)this.paper.Amount * (decimal)this.paper.getCurrentInstrument().LotSize));
                    return text + ((CachedInstrument)this.paper.getCurrentInstrument()).DataCache.getSuitableAmountString(this.paper.getCurrentInstrument(), num, AppContext2.AppContext.CurrentUser().getTradingMode().isLobby(), this.paper.ProductType);
                }
                return text + this.paper.Amount.ToString();
            }
            // For TIF 11003 the expiry date is appended in short date form, as in "GTD (…)" style
            // labels.
            if (column == 7)
            {
                if (this.paper.TIF != -1 && this.paper.TIF != 0)
                {
                    return o.ToString() + ((this.paper.TIF == 11003) ? (" (" + this.paper.getExpireDate().ToShortDateString() + ")") : "");
                }
                return "";
            }
            // Blank when the stop loss is undefined, judged by offset or price according to
            // UsePointOffsets; defined values continue to the later checks.
            if (column == 8 || column == 26)
            {
                if ((!this.UsePointOffsets && double.IsNaN(this.paper.getStopLossPrice())) || (this.UsePointOffsets && double.IsNaN(this.paper.getStopLossOffset())))
                {
                    return string.Empty;
                }
            }
            if (column == 33 || column == 34)
            {
                if ((!this.UsePointOffsets && double.IsNaN(this.paper.getStopLimitPrice())) || (this.UsePointOffsets && double.IsNaN(this.paper.getStopLimitOffset())))
                {
                    return string.Empty;
                }
            }
            if (column == 9 || column == 27)
            {
                if ((!this.UsePointPrices && double.IsNaN(this.paper.getTakeProfitPrice())) || (this.UsePointPrices && double.IsNaN(this.paper.getTakeProfitOffset())))
                {
                    return string.Empty;
                }
            }
            // When the position has a trailing stop order, the raw text is returned, with " (Tr.
            // Stop)" appended only if that order's type is 10034.
            if ((column == 8 || column == 33) && this.paper.Position != null && ((Order)this.paper.Position).getTrailingStopOrder() != null)
            {
                return ((this.paper.Position != null) ? o.ToString() : o.ToString()) + ((((Order)this.paper.Position).getTrailingStopOrder().getOrderType() == 10034) ? " (Tr. Stop)" : "");
            }
            // In POINTS mode an offset is formatted with the current instrument's price format;
            // otherwise column 8 and 33 text comes from the final ToString.
            if ((column == 8 || column == 33) && this.UsePointOffsets && Utils.OffsetMode == OffsetModeView.POINTS)
            {
                return this.paper.getCurrentInstrument().formatPrice((double)o, true);
            }
            if (column == 9 && this.UsePointPrices && Utils.OffsetMode == OffsetModeView.POINTS)
            {
                return this.paper.getCurrentInstrument().formatPrice((double)o, true);
            }
            // Prices and fees that are null, zero or negative show blank. Formatting uses the
            // position's OtherSidedPaper, then the paper's instrument, then the underlier, and
            // gives an empty string when none exists.
            if (column == 5 || (column == 6 && this.paper.OrderType != 10034) || column == 16)
            {
                if (o == null || (double)o <= 0.0)
                {
                    return "";
                }
                // Order type 10070 formats the price with formatPricePrecision instead of
                // formatPrice when an instrument exists.
                if (column == 5 && this.paper.OrderType == 10070)
                {
                    if (this.paper.Instrument != null)
                    {
                        return this.paper.Instrument.formatPricePrecision((double)o);
                    }
                }
                return (((Order)this.paper.Position)?.OtherSidedPaper ?? this.paper.Instrument ?? this.paper.getUnderlayingInstrument())?.formatPrice((double)o, true) ?? string.Empty;
            }
            // Type 10034 stop values are shown raw unless POINTS mode is on, in which case the
            // instrument formats them.
            if (column == 6 && this.paper.OrderType == 10034)
            {
                if (Utils.OffsetMode != OffsetModeView.POINTS)
                {
                    return o.ToString();
                }
                return this.paper.getCurrentInstrument().formatPrice((double)o, true);
            }
            // Delta shows "---" when zero, without an instrument, or for an option whose implied
            // volatility is zero; otherwise the precision is chosen by Utils.getPrecision with
            // arguments 2 and 4.
            if (column == 10)
            {
                if ((double)o == 0.0 || this.paper.Instrument == null || (this.paper.Instrument.isOptionSymbol() && this.paper.ImpliedVolatility == 0.0))
                {
                    return "---";
                }
                return NumberFormat.formatPriceToSpecifiedImplying_0_Width((double)o, Utils.getPrecision((double)o, 2, 4));
            }
            // Gamma, Vega, Theta and Rho need an option instrument with nonzero implied
            // volatility; this block and the next one are exact complements, so these columns
            // never reach the final ToString.
            if ((column == 11 || column == 12 || column == 13 || column == 31) && (this.paper.Instrument == null || !this.paper.Instrument.isOptionSymbol() || this.paper.ImpliedVolatility == 0.0))
            {
                return "---";
            }
            if ((column == 11 || column == 12 || column == 13 || column == 31) && this.paper.Instrument != null && this.paper.Instrument.isOptionSymbol() && this.paper.ImpliedVolatility != 0.0)
            {
                return NumberFormat.formatPriceToSpecifiedImplying_0_Width((double)o, Utils.getPrecision((double)o, 2, 4));
            }
            // Days to expiry are blank for negative counts or for instruments that are neither
            // futures nor options.
            if (column == 18 && (this.paper.DaysToExpire < 0 || this.paper.Instrument == null || !this.paper.Instrument.isFutureOrOption()))
            {
                return "";
            }
            // Columns 20 and 21 carry booleans in o and show no text.
            if (column == 20 || column == 21)
            {
                return "";
            }
            if (column == 24)
            {
                if (this.paper.OrderType == 10070)
                {
                    return o.ToString();
                }
                return "";
            }
            // With a position the trailing-stop cell is blank; without one it falls through and
            // shows the boolean as text.
            if (column == 25)
            {
                if (this.paper.Position != null)
                {
                    return "";
                }
            }
            // Absolute stop-loss, stop-limit and take-profit prices print with up to nine decimals
            // and no trailing zeros, so 12.5 shows as "12.5". Order type 10076 shows "-".
            if (column == 26 || column == 34 || column == 27)
            {
                if (this.paper.OrderType != 10076)
                {
                    return ((double)o).ToString("0.#########");
                }
                return "-";
            }
            // The interest rate is stored as a fraction and shown times 100 with precision 2 and a
            // " %" suffix, so 0.035 is passed on as 3.5. Zero shows blank.
            if (column == 14)
            {
                if ((double)o == 0.0)
                {
                    return "";
                }
                return NumberFormat.formatPriceToSpecifiedImplying_0_Width((double)o * 100.0, 2) + " %";
            }
            // Implied volatility uses the "P3" format, so 0.2534 shows as 25.340 with the
            // culture's percent sign; zero shows blank.
            if (column == 15)
            {
                if ((double)o == 0.0)
                {
                    return "";
                }
                return ((double)o).ToString("P3");
            }
            // A current price of zero means no price and shows blank.
            if (column == 30)
            {
                double num2 = (double)o;
                if (num2 != 0.0)
                {
                    return this.paper.getCurrentInstrument().formatPrice(num2, true);
                }
                return string.Empty;
            }
            // A product-type label is given only when an instrument exists and the value really is
            // a ProductType.
            if (column == 32)
            {
                if (this.paper?.Instrument != null && o is ProductType)
                {
                    return NumberFormat.getProductTypeLabel(this.paper.Instrument, (ProductType)o);
                }
                return "";
            }
            return o.ToString();
        }

        /// <summary>
        /// Indexes headers directly, so the column must be inside that array; the method is virtual
        /// so subclasses can supply other header values.
        /// </summary>
        protected virtual string GetHeaderValue(int column)
        {
            return this.headers[column];
        }

        /// <summary>
        /// Treats the raw header value as a localization key.
        /// </summary>
        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Localizer.GetString(this.GetHeaderValue(column));
        }

        public bool ShowHeaderRow
        {
            get
            {
                return this.showHeaderRow;
            }
            set
            {
                this.showHeaderRow = value;
            }
        }

        /// <summary>
        /// Returns the shared static entry after updating its Disabled flag. Column 24 depends on
        /// the FUNCTION_POSITIONSADMIN right, column 25 on FUNCTION_TRAILING_STOP, and column 32 on
        /// product types being enabled. Because the array is static, the update affects every
        /// item's view of that column.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            if (i == 24)
            {
                OptionBasketItem.columns[i].Disabled = (!AppContext2.AppContext.CurrentUser().DefaultLogicModule.isUserRightGranted("FUNCTION_POSITIONSADMIN", null));
            }
            if (i == 25)
            {
                OptionBasketItem.columns[i].Disabled = (!AppContext2.AppContext.CurrentUser().DefaultLogicModule.isUserRightGranted("FUNCTION_TRAILING_STOP", null));
            }
            if (i == 32)
            {
                OptionBasketItem.columns[i].Disabled = (!Utils.ProductTypesEnabled);
            }
            return OptionBasketItem.columns[i];
        }
    }
}
