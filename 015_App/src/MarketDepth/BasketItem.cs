/*
 * Presents one paper order (the Paper property) as a row of a basket table, with columns for order
 * terms, option greeks and position data. getValue returns the raw value of a cell by column
 * index, and getColumnLabel calls it and turns the value into display text. GetDataType,
 * GetColumnParams and GetMenuIndex describe how each column sorts, how it is laid out and where it
 * appears in the column menu. The constructor that takes a paper subscribes to its change events
 * and to its position's change listener, and both forward to fireUpdate, which calls every
 * registered listener. Detach removes those subscriptions and clears Paper. Column indices are
 * shared by headerTypes, columnsParams, getValue and getColumnLabel, so they must stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Accounts;
using AccountSelection;
using ITableItem2;
using Instruments2;
using PricingLibrary;
using Pricing;
using Resources;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;

namespace MarketDepth
{
    using Paper = global::Trading.Orders.PaperOrder;
    using OptionTrader = PricingLibrary.OptionTrader;
    internal partial class BasketItem : TableItemBase, ITableItem, IQuickTableRow, IItemFormatter
    {
        /// <summary>
        /// Value compared with Paper.BuySell: equal means a buy, so the quantity is positive and
        /// the label is prefixed with "+"; any other value counts as a sell.
        /// </summary>
        private const int BUY = 10000;
        /// <summary>
        /// Order-type codes compared with Paper.OrderType. WITHOUT_ORDER and UNDEF_ORDER give an
        /// empty order-type cell, and the others choose how the price, stop price and offset cells
        /// are filled.
        /// </summary>
        private const int WITHOUT_ORDER = -1;
        private const int UNDEF_ORDER = 0;
        private const int STOP_EXECUTION = 10031;
        private const int STOP_TRANSACTION = 10033;
        private const int OTC = 10034;
        private const int STOP_CONDITION = 10060;
        private const int NEW_DYNAMIC_AGENT = 10070;
        private const int STOP_MARKET = 10073;
        private const int STOP_OCO = 10076;
        /// <summary>
        /// Validity codes compared with Paper.TIF. UNDEF_VALIDITY and NO_VALIDITY give an empty TIF
        /// label, and TILL_DATE adds the till-date in brackets.
        /// </summary>
        private const int UNDEF_VALIDITY = -1;
        private const int NO_VALIDITY = 0;
        private const int TILL_DATE = 11003;

        /// <summary>
        /// Evaluates to false when no paper is attached, rather than throwing.
        /// </summary>
        public bool IsOvernightTradingHours => Paper?.IsAllowOTHTrading ?? false;

        /// <summary>
        /// Leaves Paper null and subscribes to nothing. Most members below read Paper without a
        /// null check, so this instance needs a Paper before it is displayed.
        /// </summary>
        public BasketItem() : base(null)
        {
            listeners = new List<IItemListener>();
            orderConfig = Core2.AppContext.AppSession().AccountData;
            stringHeaders = new string[0];
        }

        /// <summary>
        /// The order of steps matters: Paper must be assigned before subscribing, and the
        /// CheckedState assignment at the end writes Paper.Analyze back and calls fireUpdate. At
        /// that point the listener list is still empty, so no one is notified.
        /// </summary>
        public BasketItem(Paper pos, OptionTrader optionTrader) : base(null)
        {
            listeners = new List<IItemListener>();
            orderConfig = Core2.AppContext.AppSession().AccountData;
            stringHeaders = new string[0];
            Paper = pos;
            this.optionTrader = optionTrader;
            if (Paper != null)
            {
                // Each paper change and position change ends in fireUpdate. Detach removes the
                // same handler methods so a discarded row stops reacting.
                Paper.PaperChanged.Subscribe(new PaperChangedHandler(On_PaperChanged));
                if (Paper.Position != null)
                {
                    ((Position)Paper.Position).AddChangedListener(new EventHandler(PositionChanged));
                }
                // Goes through the CheckedState setter, so the value is stored on Paper.Analyze,
                // not kept locally.
                CheckedState = Paper.Analyze ? CheckState.Checked : CheckState.Unchecked;
            }
        }

        /// <summary>
        /// Position changes carry no filter, so every change of the linked position refreshes the
        /// row.
        /// </summary>
        private void PositionChanged(object sender, EventArgs e)
        {
            fireUpdate();
        }

        /// <summary>
        /// The handler can be called for papers other than this row's, so it compares by reference
        /// and refreshes only for its own paper. The byQuote flag is ignored.
        /// </summary>
        private void On_PaperChanged(Paper paper, bool byQuote)
        {
            if (paper == Paper)
            {
                fireUpdate();
            }
        }

        /// <summary>
        /// Returns RealInstrument, which is not always the same object as Paper.getInstrument()
        /// used elsewhere, and gives null when no paper is attached.
        /// </summary>
        public override Instrument GetCurrentInstrument()
        {
            return Paper?.RealInstrument;
        }

        /// <summary>
        /// Must be called before a row is dropped, or the paper keeps invoking this row's handlers.
        /// It has no effect when Paper is already null, and after it returns getValue and the other
        /// members that read Paper will throw.
        /// </summary>
        public void Detach()
        {
            if (Paper != null)
            {
                Paper.PaperChanged.Unsubscribe(new PaperChangedHandler(On_PaperChanged));
                if (Paper.Position != null)
                {
                    ((Position)Paper.Position).RemoveChangedListener(new EventHandler(PositionChanged));
                }
                Paper = null;
            }
        }

        /// <summary>
        /// Sort type per column, indexed the same way as columnsParams and the getValue switch. It
        /// holds 35 entries for columns 0 to 34, so columns 35 (leverage) and 36 (cash) fall back
        /// to the default in GetDataType.
        /// </summary>
        static QuickTableComparingType[] headerTypes = new QuickTableComparingType[]
        {
            QuickTableComparingType.STRING, // Side
            QuickTableComparingType.STRING, // Strike
            QuickTableComparingType.DATE, // Date
            QuickTableComparingType.SIGNED_NUMERIC, // Quantity
            QuickTableComparingType.STRING, // Order type
            QuickTableComparingType.NUMERIC, // Price
            QuickTableComparingType.NUMERIC, // Stop price
            QuickTableComparingType.STRING, // TIF
            QuickTableComparingType.NUMERIC_TEXT, // SL offset
            QuickTableComparingType.NUMERIC_TEXT, // TP offset
            QuickTableComparingType.NUMERIC, // Delta
            QuickTableComparingType.NUMERIC, // Gamma
            QuickTableComparingType.NUMERIC, // Vega
            QuickTableComparingType.NUMERIC, // Theta
            QuickTableComparingType.NUMERIC, // Int rate
            QuickTableComparingType.NUMERIC, // IV
            QuickTableComparingType.NUMERIC, // Fee
            QuickTableComparingType.DATE, // Underlier date
            QuickTableComparingType.NUMERIC_TEXT, // Days to expire
            QuickTableComparingType.STRING, // Type
            QuickTableComparingType.STRING, // Analyze
            QuickTableComparingType.STRING, // Send
            QuickTableComparingType.STRING, // Remove
            QuickTableComparingType.STRING, // Symbol
            QuickTableComparingType.DATE, // Manual date
            QuickTableComparingType.STRING, // Trailing stop
            QuickTableComparingType.NUMERIC, // SL absolute
            QuickTableComparingType.NUMERIC, // TP absolute
            QuickTableComparingType.STRING, // Link
            QuickTableComparingType.NUMERIC, // Offset
            QuickTableComparingType.NUMERIC, // Current price
            QuickTableComparingType.NUMERIC, // Rho
            QuickTableComparingType.STRING, // Product type
            QuickTableComparingType.NUMERIC, // StopLimit offset
            QuickTableComparingType.NUMERIC // StopLimit price
        };

        /// <summary>
        /// Any index at or past the end of headerTypes sorts as NUMERIC. This covers columns 35 and
        /// 36 and any dynamic column.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < headerTypes.Length)
            {
                return headerTypes[columnIndex];
            }
            else
            {
                return QuickTableComparingType.NUMERIC; // default value
            }
        }


        /// <summary>
        /// The check state is not stored on the row: the setter writes Paper.Analyze and refreshes
        /// listeners, and the getter reads it back. Only Checked maps to true; Indeterminate is
        /// stored as false.
        /// </summary>
        public override CheckState CheckedState
        {
            set
            {
                Paper.Analyze = value == CheckState.Checked;
                fireUpdate();
            }

            get
            {
                if (Paper.Analyze)
                {
                    return CheckState.Checked;
                }
                return CheckState.Unchecked;
            }
        }

        /// <summary>
        /// The row's identity is the paper's Key, so two rows over the same paper report the same
        /// id.
        /// </summary>
        public string ItemId
        {
            get
            {
                return Paper.Key;
            }
        }

        /// <summary>
        /// Counts only the fixed columns in columnsParams (37). Columns served from
        /// dynamicShortValues lie beyond this count.
        /// </summary>
        public int ColumnCount()
        {
            return columnsParams.Length;
        }

        #region Listeners management

        /// <summary>
        /// Adding a listener that is already registered does nothing, so each listener gets at most
        /// one updateItem per fireUpdate.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }

        }

        /// <summary>
        /// Removing a listener that was never added does nothing.
        /// </summary>
        public virtual void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Walks the list by index and passes this row to each listener's updateItem. It runs on
        /// whatever thread raised the paper or position change.
        /// </summary>
        public virtual void fireUpdate()
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[i].updateItem(this);
            }
        }
        #endregion

        /// <summary>
        /// A column at or past the fixed count is served from dynamicShortValues only when that key
        /// exists. Otherwise it falls to the switch default and gives an empty string. Column 22
        /// also has no case and gives an empty string.
        /// </summary>
        public object getValue(int column)
        {
            if (column >= columnsParams.Length && dynamicShortValues.ContainsKey(column))    // if additional short values exist
            {
                return dynamicShortValues[column];
            }

            // Fetched once for the offset columns 8, 9 and 33. The other cases call
            // Paper.getInstrument() again.
            Instrument instrument = Paper.getInstrument();

            switch (column)
            {
                case 0:
                    // A paper without a position shows its own side name. With a position, the
                    // side comes from the position's localized text.
                    if (Paper.Position == null)
                    {
                        return Localizer.GetString("general.trading." + AppTitles.GetSideName(Paper.BuySell));
                    }
                    return ((Position)Paper.Position).LocalizedSide(false, true, Calculations);
                case 1:
                    return Paper.GetFormattedStrike();
                case 2:
                    return Paper.GetExpirationDate();

                case 3:
                    // The sign comes from the side. For example, a sell of Amount 2 with lots off
                    // and LotSize 100 gives 2 × 100 = 200, returned as -200. The decimal cast
                    // keeps products such as 3 × 0.1 at exactly 0.3 before converting back to
                    // double.
                    int d = Paper.BuySell == BUY ? 1 : -1;
                    if (Paper.RealInstrument != null)
                    {
                        double amount = Core2.AppContext.AppSession().GetSettings().IsQuantityInLots ? Paper.Amount : (double)((decimal)Paper.Amount * (decimal)Paper.RealInstrument.LotSize);
                        return (amount) * d;
                    }
                    else
                    {
                        return d * Paper.Amount;
                    }

                case 4: // order type
                    // No order or an undefined order shows an empty order-type cell. Otherwise the
                    // display code from GetDisplayOrderType wins, and the raw OrderType is used
                    // when it is null.
                    if (Paper.OrderType == WITHOUT_ORDER || Paper.OrderType == UNDEF_ORDER)
                    {
                        return string.Empty;
                    }
                    int orderType = Paper.GetDisplayOrderType() ?? Paper.OrderType;
                    return OrderTypeText.GetText(orderType, null);
                case 5: // JOrderBasketForm.PRICE_COLUMN_NAME);
                    // These two order types have no limit price, so the cell gets 0, which
                    // getColumnLabel shows as empty.
                    if (Paper.OrderType == STOP_EXECUTION || Paper.OrderType == STOP_MARKET)
                    {
                        return 0D;
                    }

                    return Paper.GetPrice();

                case 6: // JOrderBasketForm.STOP_PRICE_COLUMN_NAME);
                    // The stop price is chosen by order type. STOP_EXECUTION gives 0, STOP_MARKET
                    // uses Price as its trigger, and OTC scales Price. Any other type shows
                    // StopPrice only when the order-type parameters mark it as a stop order, and 0
                    // otherwise.
                    if (Paper.OrderType == STOP_EXECUTION)
                    {
                        return 0D;
                    }
                    if (Paper.OrderType == STOP_MARKET)
                    {
                        return Paper.Price;
                    }
                    if (Paper.OrderType == OTC)
                    {
                        // In tick view the stored value is multiplied by the instrument's
                        // PointSize, otherwise by 1. For example, Price 5 with PointSize 0.25
                        // shows 1.25.
                        return Paper.Price * (Utils.PriceFormat == OffsetModeView.Tick && Paper.getInstrument() != null ? Paper.getInstrument().PointSize : 1);
                    }

                    OrderParams s = Core2.AppContext.AppSession().AccountData.OrderTypes.GetParams(Paper.OrderType);

                    // The != false test treats a null IsStopOrder result as a stop order too,
                    // assuming IsStopOrder returns a nullable bool.
                    if (s != null && s.IsStopOrder() != false)
                    {
                        return Paper.StopPrice;
                    }

                    return 0D;
                case 7: // JOrderBasketForm.TIF_COLUMN_NAME);
                    // NO_VALIDITY gives an empty cell. UNDEF_VALIDITY still goes through the
                    // localizer here, and getColumnLabel blanks it later.
                    if (Paper.TIF == NO_VALIDITY)
                        return string.Empty;
                    return Localizer.GetString("property." + AppTitles.GetTifName(Paper.TIF));
                case 8: // JOrderBasketForm.SL_OFFSET_COLUMN_NAME);
                    // The offset is turned to text in the stop-offset mode from StopSettings when
                    // there is one, and in the instrument's default offset mode otherwise.
                    // getColumnLabel casts column 8 to double, so the label for this column does
                    // not take this string.
                    double val = Paper.GetStopLossOffset();
                    Instrument ins = instrument;
                    var modeStop1 = PriceCalculator.GetStopOffsetMode(instrument, Paper.StopSettings);
                    return PriceCalculator.PriceToString(val, ins, modeStop1 ?? PriceCalculator.GetOffsetMode(instrument));
                case 33: // offsetLossValue
                    // Stop-limit offset, formatted like the stop-loss offset with the same
                    // stop-offset mode chosen from StopSettings.
                    double val1 = Paper.GetStopLimitOffset();
                    Instrument ins1 = instrument;
                    var modeStop = PriceCalculator.GetStopOffsetMode(instrument, Paper.StopSettings);
                    return PriceCalculator.PriceToString(val1, ins1, modeStop ?? PriceCalculator.GetOffsetMode(instrument));
                case 9: // JOrderBasketForm.TP_OFFSET_COLUMN_NAME);
                    // The take-profit offset uses its own take-profit mode from StopSettings, and
                    // falls back to the instrument default when that mode is null.
                    double val2 = Paper.GetTakeProfitOffset();
                    Instrument ins2 = instrument;
                    var modeStop2 = PriceCalculator.GetTakeProfitOffsetMode(instrument, Paper.StopSettings);
                    return PriceCalculator.PriceToString(val2, ins2, modeStop2 ?? PriceCalculator.GetOffsetMode(instrument));
                case 10: // BasketTableModel.DELTA_COLUMN);
                    return Paper.Delta;
                case 11: // BasketTableModel.GAMMA_COLUMN);
                    return Paper.Gamma;
                case 12: // BasketTableModel.VEGA_COLUMN);
                    return Paper.Vega;
                case 13: // BasketTableModel.THETA_COLUMN);
                    return Paper.Theta;
                case 14: // interest rate
                    return Paper.GetInterestRate();
                case 15: // BasketTableModel.IV_COLUMN);
                    return Paper.ImpliedVolatility;
                case 16: // BasketTableModel.FEE_COLUMN);
                    // A paper with no position has no fee. Otherwise the position's fee is
                    // returned negated.
                    if (Paper.Position == null)
                    {
                        return 0D;
                    }
                    return -Paper.Position.GetFee(true);
                case 17: // BasketTableModel.UNDERLIER_EXPIRATION_COLUMN);
                    // An underlier date is shown only for a future underlier. DateTime.MinValue
                    // (year 1) is shown as empty by getColumnLabel.
                    if (Paper.GetUnderlier() != null && Paper.GetUnderlier().isFutureSymbol())
                    {
                        return Paper.GetUnderlier().ExpDate;
                    }
                    return DateTime.MinValue;
                case 18: // BasketTableModel.DAYS_TILL_EXPIRATION_COLUMN);
                    // Negative days to expire are clamped to 0, so an expired instrument shows 0
                    // here. GetDaysToExpire is called twice.
                    return Paper.GetDaysToExpire() < 0 ? 0 : Paper.GetDaysToExpire();
                case 19: // BasketTableModel.TYPE_COLUMN);
                    if (Paper.Position == null)
                    {
                        return Localizer.GetString("OptionBasketitem.Paper");
                    }
                    else
                    {
                        return Localizer.GetString("OptionBasketitem.Position");

                    }
                case 20: // BasketTableModel.ISANALYZE_COLUMN);
                    return Paper.Analyze;
                case 21: // BasketTableModel.ISSEND_COLUMN);
                    return Paper.IsSent();
                case 23:// BasketTableModel.SYMBOL_COLUMN
                    // The symbol cell is empty unless both getInstrument() and RealInstrument are
                    // present. The short name comes from RealInstrument.
                    if (Paper != null && Paper.getInstrument() != null && Paper.RealInstrument != null)
                    {
                        return Paper.RealInstrument.ShortName;
                    }
                    else
                    {
                        return "";
                    }
                case 24:
                    // The manual date applies only to NEW_DYNAMIC_AGENT orders. Every other type
                    // gives MinValue.
                    if (Paper.OrderType == NEW_DYNAMIC_AGENT)
                    {
                        return Paper.ManualDate;
                    }
                    return DateTime.MinValue;
                case 25:
                    return Paper.IsTrailingStop();
                case 26:
                    return Paper.GetStopLossAbsolute();
                case 34:
                    return Paper.GetStopLimitPrice();
                case 27:
                    return Paper.GetTakeProfitAbsolute();
                case 28:
                    // A linked paper shows the localized name of its reference target (none, last,
                    // bid or ask). An unlinked paper or any other target gives an empty string.
                    if (Paper != null)
                    {
                        if (Paper.IsLinked())
                        {
                            if (Paper.GetReferenceTarget() == Paper.ReferenceTargetType.NONE)
                            {
                                return Localizer.GetString("enum.LinkingTypes.None");
                            }
                            if (Paper.GetReferenceTarget() == Paper.ReferenceTargetType.LAST_PRICE)
                            {
                                return Localizer.GetString("enum.LinkingTypes.Last");
                            }
                            if (Paper.GetReferenceTarget() == Paper.ReferenceTargetType.BID)
                            {
                                return Localizer.GetString("enum.LinkingTypes.Bid");
                            }
                            if (Paper.GetReferenceTarget() == Paper.ReferenceTargetType.ASK)
                            {
                                return Localizer.GetString("enum.LinkingTypes.Ask");
                            }
                            return string.Empty;
                        }
                        return string.Empty;
                    }
                    return string.Empty;
                case 29:
                    // The offset is 0 for the listed stop, OCO and OTC types and for papers whose
                    // reference target is NONE. Otherwise it is scaled by PointSize in tick view,
                    // the same way as the OTC stop price.
                    if (Paper.OrderType == STOP_EXECUTION ||
                        Paper.OrderType == STOP_TRANSACTION ||
                        Paper.OrderType == STOP_CONDITION ||
                        Paper.OrderType == STOP_OCO ||
                        Paper.OrderType == OTC ||
                        Paper.GetReferenceTarget() == Paper.ReferenceTargetType.NONE)
                    {
                        return 0D;
                    }

                    return Paper.GetOffset() * (Utils.PriceFormat == OffsetModeView.Tick && Paper.getInstrument() != null ? Paper.getInstrument().PointSize : 1);


                case 30:
                    return Paper != null ? Paper.GetCurrentPrice() : 0d;
                case 31:
                    return Paper.Rho;
                case 32:
                    // Returns the default ProductType when Paper is null, so column 32 always
                    // holds a ProductType value.
                    return Paper?.ProductType ?? default(ProductType);
                case 35:
                    // Leverage is shown only when the account's margin type for this instrument
                    // and product is Leveraged. Otherwise the cell is null, which getColumnLabel
                    // shows as the localized "N/A".
                    if(Paper == null || RiskPlan.GetCalculateMarginType(Paper.Account, Paper.getInstrument(), Paper.ProductType) != MarginTypes.Leveraged)
                    {
                        return null;
                    }
                    return Paper.Leverage;
                case 36:
                    // A null cash amount means the paper has no cash value and gives a null cell.
                    // A non-null one is unwrapped to its value.
                    var cash = Paper.GetCashAmount();
                    if(cash == null)
                    {
                        return null;
                    }
                    return Paper.GetCashAmount().Value;
                default:
                    break;
            }
            return "";
        }

        public bool IsPriceEditable
        {
            get
            {
                // In advanced mode every row's price is editable. Otherwise only OTC, STOP_OCO and
                // trailing-stop papers allow editing the price.
                return Utils.IsAdvancedMode() || Paper.OrderType == OTC || Paper.OrderType == STOP_OCO || Paper.IsTrailingStop();
            }
        }

        public bool IsStopEditable
        {
            get
            {
                // Same rule as IsPriceEditable without the trailing-stop case, so a trailing
                // stop's price is editable but its stop is not.
                return Utils.IsAdvancedMode() || Paper.OrderType == OTC || Paper.OrderType == STOP_OCO;
            }
        }

        /// <summary>
        /// Returns the display text and passes the raw value out through o. Dynamic columns take
        /// their label and value from the dynamic dictionaries. Every other column calls getValue
        /// first, then applies the formatting for its column, and any column not handled below ends
        /// in o.ToString().
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            if (column >= columnsParams.Length && dynamicLabels.ContainsKey(column))    // if additional short values exist
            {
                o = dynamicShortValues[column];
                return dynamicLabels[column];
            }

            o = getValue(column);

            if (column == 2 || column == 17)
            {
                // Year 1 (DateTime.MinValue, as returned by getValue for missing dates) and year
                // 1900 are both shown as empty.
                if (((DateTime)o).Year == 1 || ((DateTime)o).Year == 1900)
                    return "";

                return Utils.formatDateTime((DateTime)o);
            }

            if (column == 3)
            {
                // When the paper carries a cash amount, the quantity label is left empty.
                if (Paper.GetCashAmount() != null)
                {
                    return string.Empty;
                }
                var sign = Paper.BuySell == BUY ? "+" : "-";
                if (Paper.RealInstrument != null)
                {
                    // The volume is recomputed rather than taken from o, so the label carries its
                    // own "+" or "-" sign and FormatVolume receives an unsigned amount.
                    double s = Core2.AppContext.AppSession().GetSettings().IsQuantityInLots ? Paper.Amount : (double)((decimal)Paper.Amount * (decimal)Paper.RealInstrument.LotSize);
                    return sign + PriceFormatter.FormatVolume(Paper.RealInstrument, s, Core2.AppContext.AppSession().GetSettings().IsQuantityInLots, Paper.ProductType);
                }
                else
                {
                    return sign + Paper.Amount.ToString();
                }
            }
            if (column == 7)
            {
                if (Paper.TIF != UNDEF_VALIDITY && Paper.TIF != NO_VALIDITY)
                {
                    // Only a till-date validity adds the date. For example, the localized name
                    // followed by " (" plus the short date and ")".
                    return o.ToString() + (Paper.TIF != TILL_DATE ? "" :
                        " (" + Paper.GetTillDate().ToShortDateString() + ")");
                }
                return "";
            }
            if (column == 26 || column == 34 || column == 27)
            {
                // Absolute stop-loss, take-profit and stop-limit prices use NaN to mean not set,
                // which shows as empty. The value is formatted with a null offset mode.
                var val = (double)o;
                if (double.IsNaN(val))
                {
                    return string.Empty;
                }
                var v = val;
                return PriceCalculator.ToDecimal(v, Paper.getInstrument(), null);
            }
            if (column == 8 || column == 33)
            {
                // The label recomputes the offset from the raw double in o and picks the
                // stop-offset mode or the instrument default, then appends that mode's name. A
                // trailing stop-loss (column 8 only) shows "(Tr. Stop)" instead of the mode name.
                var val = (double)o;
                if (double.IsNaN(val))
                {
                    return string.Empty;
                }
                var mode = PriceCalculator.GetStopOffsetMode(Paper.getInstrument(), Paper.StopSettings);
                var offsetMode = mode ?? PriceCalculator.GetOffsetMode(Paper.getInstrument());
                var value = PriceCalculator.ToDecimal(val, Paper.getInstrument(), offsetMode);
                if (column == 8 && Paper.StopSettings.IsTrailing())
                {
                    return $"{value} (Tr. Stop)";
                }


                return $"{value} {PriceCalculator.GetOffsetName(offsetMode)}";
            }
            if (column == 9)
            {
                var val = (double)o;
                if (double.IsNaN(val))
                {
                    return string.Empty;
                }
                // Take profit follows the stop-loss path but uses the take-profit offset mode and
                // has no trailing case.
                var mode = PriceCalculator.GetTakeProfitOffsetMode(Paper.getInstrument(), Paper.StopSettings);
                var offsetMode = mode ?? PriceCalculator.GetOffsetMode(Paper.getInstrument());
                var value = PriceCalculator.ToDecimal(val, Paper.getInstrument(), offsetMode);
                return value + " " + PriceCalculator.GetOffsetName(offsetMode);
            }

            // 10034 equals OTC, so the OTC stop price skips this branch and is handled below.
            // Price, stop price and fee values that are null or not above 0 show as empty.
            if (column == 5 || (column == 6 && Paper.OrderType != 10034)
                 || column == 16)
            {
                if (o == null || (double)o <= 0)
                {
                    return "";
                }
                // Dynamic-agent prices use the instrument's precision formatting rather than the
                // general price format.
                if (column == 5 && Paper.OrderType == NEW_DYNAMIC_AGENT && Paper.getInstrument() != null)
                {
                    return Paper.getInstrument().formatPricePrecision((double)o);
                }
                // The formatting instrument is chosen in order: the position's instrument, then
                // the paper's instrument, then the underlier. If none exists the cell is empty.
                var instrument = ((Position)Paper.Position)?.Instrument ?? Paper.getInstrument() ?? Paper.GetUnderlier();
                if (instrument == null)
                {
                    return string.Empty;
                }
                return instrument.formatPrice((double)o, true);
            }

            if (column == 6 && Paper.OrderType == OTC)
            {
                // Outside tick view the scaled OTC stop value is shown as plain ToString output.
                // In tick view it is formatted as a price of RealInstrument.
                if (Utils.PriceFormat != OffsetModeView.Tick)
                {
                    return o.ToString();
                }
                return Paper.RealInstrument.formatPrice((double)o, true);
            }

            if (column == 10)
            {
                // Delta shows "---" when it is 0, when there is no instrument, or when the
                // instrument is an option with zero implied volatility.
                if ((double)o == 0 || Paper.getInstrument() == null || (Paper.getInstrument().isOptionSymbol() && Paper.ImpliedVolatility == 0))
                {
                    return "---";
                }
                return InstrumentFormatter.GetString((double)o, Utils.FormatDouble((double)o, 2, 4));
            }
            if (column == 11 || column == 12 || column == 13 || column == 31)
            {
                // Gamma, vega, theta and rho show "---" for any non-option instrument or zero
                // implied volatility. Otherwise they are formatted like delta.
                if (Paper.getInstrument() == null || !Paper.getInstrument().isOptionSymbol() || Paper.ImpliedVolatility == 0)
                {
                    return "---";
                }

                return InstrumentFormatter.GetString((double)o, Utils.FormatDouble((double)o, 2, 4));
            }
            if (column == 18)
            {
                // Days to expire are blanked for negative values or instruments that are neither
                // futures nor options. Otherwise the branch falls through to o.ToString() at the
                // end.
                if (Paper.DaysToExpire < 0 || Paper.getInstrument() == null ||
                    !(Paper.getInstrument().isFutureOrOption()))

                    return "";
            }

            // Analyze and Send hold bools that the table renders in another way, so their text is
            // empty.
            if (column == 20 || column == 21)
            {
                return "";
            }

            // 10070 equals NEW_DYNAMIC_AGENT. Only those orders show their manual date, and every
            // other order's manual-date cell is empty.
            if (column == 24 && Paper.OrderType == 10070)
            {
                return o.ToString();
            }
            if (column == 24)
            {
                return "";
            }

            // The trailing-stop text is shown only for papers without a position.
            if (column == 25 && Paper.Position != null)
            {
                return "";
            }
            if (column == 14)// interest rate
            {
                // A rate of 0 shows as empty. Otherwise the rate is multiplied by 100 and suffixed
                // with " %", so 0.035 is shown as 3.5 percent.
                if ((double)o == 0)
                {
                    return "";
                }
                return InstrumentFormatter.GetString((double)o * 100, 2) + " %";
            }
            if (column == 15)// implied volatility
            {
                // Zero volatility is empty. The standard "P3" format multiplies by 100 with three
                // decimals, so 0.25 is shown as 25.000 with the culture's percent sign.
                if ((double)o == 0)
                {
                    return "";
                }
                return ((double)o).ToString("P3");
            }
            if (column == 30) //Entry price
            {
                // A current price of 0 is empty. Any other value is formatted through
                // RealInstrument.
                double v = (double)o;
                if (v != 0)
                {
                    string formattedPrice = Paper.RealInstrument.formatPrice(v, true);
                    return formattedPrice;
                }
                else
                {
                    return string.Empty;
                }
            }

            if (column == 32)
            {
                // The product-type name needs an instrument. Without one the cell is empty.
                if (Paper?.getInstrument() != null && o is ProductType)
                {
                    return InstrumentFormatter.GetTypeName(Paper.getInstrument(), (ProductType)o);
                }
                return "";
            }
            // Only a null leverage gets "N/A". A non-null leverage falls through to o.ToString().
            if (column == 35 && o == null)
            {
                return Localizer.GetString("general.N_A");
            }
            if (column == 36)
            {
                if(o == null)
                {
                    return string.Empty;
                }
                // Cash is formatted with the account's asset balance for this instrument, chosen
                // by whether the paper is a buy.
                return Paper.Account.GetAssetBalanceCorrect(Paper.getInstrument(), Paper.BuySell == BUY).formatPrice((double)o);
            }
            return o.ToString();
        }

        /// <summary>
        /// Header keys are read from stringHeaders by column index. GetHeaderColumnLabel passes the
        /// key through the localizer.
        /// </summary>
        protected virtual string GetHeaderValue(int column)
        {
            return stringHeaders[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Localizer.GetString(GetHeaderValue(column));
        }

        public bool IsSortable
        {
            get
            {
                return isSortable;
            }

            set
            {
                isSortable = value;

            }
        }

        /// <summary>
        /// Adds the menu position for the column's header key to the entry taken from
        /// columnsParams. Columns 24 and 25 get visibility equal to the negation of the
        /// HasFunctionRights result for the named function, and column 32 gets the negation of
        /// IsRestrictedBroker. Every other column keeps the visibility it was given in
        /// columnsParams.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            ColumnParams cp = columnsParams[i];
            cp.menuIndex = GetMenuIndex(cp.headerKey);
            switch (i)
            {
                case 24:
                    cp.visible = !Core2.AppContext.AppSession().AccountData.HasFunctionRights("FUNCTION_POSITIONSADMIN", null);
                    break;
                case 25:
                    cp.visible = !Core2.AppContext.AppSession().AccountData.HasFunctionRights("FUNCTION_TRAILING_STOP", null);
                    break;
                case 32:
                    cp.visible = !Utils.IsRestrictedBroker;
                    break;
            }
            return cp;
        }

        public bool NeedSortMenu
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Menu order follows menuColumns, not column indices: Cash is at menu position 4 although
        /// it is column 36. Keys not in the list get 1000, which is past every listed position.
        /// </summary>
        public int GetMenuIndex(string headerKey)
        {
            if (menuColumns.Contains(headerKey))
            {
                return menuColumns.IndexOf(headerKey);
            }
            return 1000;
        }

        /// <summary>
        /// One entry per header key in columnsParams (37 keys). The order here sets the menu order,
        /// and a key missing from this list gets menu index 1000.
        /// </summary>
        static List<string> menuColumns = new List<string>()
        {
            "OptionBasketitem.Side",
            "OptionBasketitem.Strike",
                "OptionBasketitem.Date",
                "OptionBasketitem.Amount",
                "panel.BasketOrder.Cash",
                "OptionBasketitem.OrderType",
                "OptionBasketitem.Price",
                "OptionBasketitem.StopPrice",
                "OptionBasketitem.TIF",
                "panel.BasketOrder.SL_offset",
                "panel.BasketOrder.TP_offset",
                "OptionBasketitem.Delta",
                "OptionBasketitem.Gamma",
                "OptionBasketitem.Vega",
                "OptionBasketitem.Theta",
                "OptionBasketitem.Int rate",
                "OptionBasketitem.IV",
                "OptionBasketitem.Fee",
                "OptionBasketitem.UnderlierDate", "OptionBasketitem.DayToExpire", "OptionBasketitem.Type", "OptionBasketitem.Analyze", "OptionBasketitem.Send", "OptionBasketitem.Remove",
                "OptionBasketitem.Symbol", "OptionBasketitem.ManualDate", "panel.BasketOrder.TrailingStop",
            "panel.BasketOrder.SL_absolute", "panel.BasketOrder.TP_absolute",
            "OptionBasketitem.Link", "panel.BasketOrder.Offset", "OptionBasketitem.CurrentPrice",
            "OptionBasketitem.Rho", "OptionBasketitem.ProductType", "panel.BasketOrder.SLL_Offset", "panel.BasketOrder.SLL_Price", "panel.BasketOrder.Leverage"

        };

        /// <summary>
        /// Layout and header keys for the fixed columns, where the position in this array is the
        /// column index used by getValue and getColumnLabel. Its length (37) is what ColumnCount
        /// returns.
        /// </summary>
        static readonly ColumnParams[] columnsParams = new ColumnParams[]
        {
            new ColumnParams("OptionBasketitem.Side", 40, ColumnAlignment.Left, false,true, true, false, false, 0,30,ColumnAlignment2.Side,true),
            new ColumnParams("OptionBasketitem.Strike", 40, ColumnAlignment.Left,  false,true, true, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Date", 40, ColumnAlignment.Center, false,true, true, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Amount", 40, ColumnAlignment.Right, false,true, true, false, false, 0,30,ColumnAlignment2.Arrows,true),
            new ColumnParams("OptionBasketitem.OrderType", 40, ColumnAlignment.Left, false,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Price", 40, ColumnAlignment.Right, false,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.StopPrice", 60, ColumnAlignment.Right, false, true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.TIF", 40, ColumnAlignment.Left, false,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("panel.BasketOrder.SL_offset", 40, ColumnAlignment.Right, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("panel.BasketOrder.TP_offset", 40, ColumnAlignment.Right, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Delta", 40, ColumnAlignment.Right, true,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Gamma", 40, ColumnAlignment.Right, true,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Vega", 40, ColumnAlignment.Right, true,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Theta", 40, ColumnAlignment.Right, true,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Int rate", 40, ColumnAlignment.Right, false,false, false, true, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.IV", 40, ColumnAlignment.Right, false,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Fee", 40, ColumnAlignment.Right, false,false, false, false, false, 0,30,ColumnAlignment2.Cross,true),
            new ColumnParams("OptionBasketitem.UnderlierDate", 40, ColumnAlignment.Left, false,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.DayToExpire", 40, ColumnAlignment.Left, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Type", 40, ColumnAlignment.Left, false,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Analyze", 40, ColumnAlignment.Left, false,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Send", 40, ColumnAlignment.Left, false,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Remove", 40, ColumnAlignment.Left, false,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Symbol", 40, ColumnAlignment.Left, false,true, true, false, false, 0,30,ColumnAlignment2.Padlock,true),
            new ColumnParams("OptionBasketitem.ManualDate", 90, ColumnAlignment.Left, false,true, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("panel.BasketOrder.TrailingStop", 70, ColumnAlignment.Left, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("panel.BasketOrder.SL_absolute", 70, ColumnAlignment.Left, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("panel.BasketOrder.TP_absolute", 70, ColumnAlignment.Left, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.Link", 40, ColumnAlignment.Left, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("panel.BasketOrder.Offset", 40, ColumnAlignment.Right, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.CurrentPrice", 40, ColumnAlignment.Right, false,true, false, false, false, 0,30,ColumnAlignment2.Tick,true),
            new ColumnParams("OptionBasketitem.Rho", 40, ColumnAlignment.Right, true,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("OptionBasketitem.ProductType", 40, ColumnAlignment.Left, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("panel.BasketOrder.SLL_Offset", 40, ColumnAlignment.Right, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("panel.BasketOrder.SLL_Price", 70, ColumnAlignment.Right, false,false, false, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("panel.BasketOrder.Leverage", 40, ColumnAlignment.Center, false,false, true, false, false, 0,30,ColumnAlignment2.None,true),
            new ColumnParams("panel.BasketOrder.Cash", 40, ColumnAlignment.Right, false,false, true, false, false, 0,30,ColumnAlignment2.None,true)

        };
    }
}
