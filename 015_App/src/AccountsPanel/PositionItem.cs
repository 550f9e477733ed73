/*
 * Wraps one trading position as a row of the positions quick table, with each column addressed by
 * its index. getValue produces the raw cell value for a column, which sorting and totals can use.
 * getColumnLabel turns that value into display text, and GetColumnParams supplies per-column
 * metadata and visibility. The item subscribes to the position's PrintableChanged event; on each
 * change it refreshes the option-exercise menu state and then notifies its registered item
 * listeners, and Dispose removes that subscription. The column index is shared by the static
 * columnParams and ColumnsComparerType tables and the switch statements, so all of them must stay
 * aligned when a column is added or moved.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace AccountsPanel
{/// <summary>
 /// Item in the list of cache.Position.
 /// </summary>
    public class PositionItem : ItemBase, Contracts.IQuickTableItem, HotKeys.IQuickTableModel, System.IDisposable
    {
        /// <summary>
        /// Writing this field directly skips the event wiring done by the Position setter, so code
        /// that swaps positions should go through the property instead.
        /// </summary>
        public Calendar.IPosition pos = null;
        /// <summary>
        /// Moves the PrintableChanged subscription from the old position to the new one, so the
        /// item only reacts to the position it currently shows; assigning null just drops the old
        /// handler.
        /// </summary>
        public Calendar.IPosition Position
        {
            get { return pos; }
            set
            {
                if (pos != null)
                {
                    // A freshly built delegate unsubscribes correctly because delegate equality
                    // compares the target object and the method, not the delegate instance.
                    pos.PrintableChanged -= new System.EventHandler(PositionPrintableChanged);
                }

                pos = value;
                if (pos != null)
                {
                    pos.PrintableChanged += new System.EventHandler(PositionPrintableChanged);
                }
            }
        }

        private DataCache FOMSDataCache;
        /// <summary>
        /// Cache used by FormatTotal; when it is null there, it is filled lazily from the current
        /// user's server.
        /// </summary>
        private DataCache dg;
        /// <summary>
        /// When null, GetGreek returns its defaults and GetColumnParams hides the greek columns 37
        /// to 42.
        /// </summary>
        private DataCache greeksDataCache;
        /// <summary>
        /// Localized text shown in place of price-dependent cells when the position has no quote.
        /// </summary>
        private string wrongPriceString;
        /// <summary>
        /// Listeners notified by fireUpdate; addItemListener keeps each listener in the list at
        /// most once.
        /// </summary>
        private List<HotKeys.IItemListener> itemListeners;

        /// <summary>
        /// Needs a position to be set; with pos null the call throws a NullReferenceException.
        /// </summary>
        public override Account GetCurrentAccount()
        {
            return pos.GetAccount();
        }

        public override Calendar.Instrument2 GetCurrentInstrument()
        {
            return pos.GetInstrument();
        }

        /// <summary>
        /// Cached user group name returned by column 26; it changes only when SetLastGroupId runs,
        /// which in this class happens only in the constructors.
        /// </summary>
        string lastGroupId = "";
        /// <summary>
        /// Walks position, account, user and account data cache, then looks the group up by the
        /// user's GroupId; if any link is null the name resets to empty, but if only the group
        /// lookup fails the previous name is kept.
        /// </summary>
        private void SetLastGroupId()
        {
            if (pos != null && pos.GetAccount() != null && pos.GetAccount().User != null && pos.GetAccount().DataCache != null)
            {
                // GroupId is cast to long because that is the key type GetGroup takes.
                IOrderEntryView.ComboItem2 gr = pos.GetAccount().DataCache.GetUserGroups().GetGroup((long)pos.GetAccount().User.GroupId);
                if (gr != null)
                {
                    lastGroupId = gr.GetName();
                }
            }
            else
            {
                lastGroupId = "";
            }
        }

        /// <summary>
        /// Reads the localized placeholder, creates the listener list and ends with dg holding the
        /// dataCache argument; it subscribes to the position directly instead of through the
        /// Position setter, and only then resolves the group name, which needs the position.
        /// </summary>
        public PositionItem(DataCache dataCache, Calendar.IPosition pos, AppContext2.SessionSettings sessionSettings) : base(sessionSettings)
        {
            dg = AppContext2.AppContext.CurrentUser().CurrentServer;
            wrongPriceString = Localization.Localizer.GetString("general.trading.priceNotAvailable");
            itemListeners = new List<HotKeys.IItemListener>();
            this.dg = dataCache;
            this.pos = pos;

            if (pos != null)
            {
                pos.PrintableChanged += new System.EventHandler(PositionPrintableChanged);
            }
            SetLastGroupId();
        }

        /// <summary>
        /// Same set-up as the other constructor, except the dataCache argument goes to
        /// FOMSDataCache and dg keeps the current user's server.
        /// </summary>
        public PositionItem(DataCache dataCache, Calendar.IPosition pos, AppContext2.SessionSettings sessionSettings) : base(sessionSettings)
        {
            dg = AppContext2.AppContext.CurrentUser().CurrentServer;
            wrongPriceString = Localization.Localizer.GetString("general.trading.priceNotAvailable");
            itemListeners = new List<HotKeys.IItemListener>();
            this.FOMSDataCache = dataCache;
            this.pos = pos;

            if (pos != null)
            {
                pos.PrintableChanged += new System.EventHandler(PositionPrintableChanged);
            }
            SetLastGroupId();
        }

        /// <summary>
        /// Handle Position printable changed event. Fire an update.
        /// </summary>
        private void PositionPrintableChanged(object sender, System.EventArgs e) //event handler
        {
            // The exercise state is refreshed before listeners are notified, so a redraw triggered
            // by fireUpdate already sees the updated menu item.
            UpdateExerciseState();
            fireUpdate();
        }

        /// <summary>
        /// Atualiza o estado da funcionalidade de exercício de opção dando enable/disable no
        /// botão de venda e ícone de ajuda
        /// </summary>
        public void UpdateExerciseState()
        {
            // Does nothing until a menu is attached; it also reads pos without a null check, so it
            // needs a position.
            if (menu != null)
            {
                // For an aggregated position the exercise status is read from the aggregate found
                // in the cache by its id; if the position is not aggregated, or the aggregate is
                // not found, the position itself is used.
                var currentPosition = (pos.IsAggregated() ? this.Position.DataCache.GetCache().FindPosition(pos.GetAggregateId()) : null) ?? this.Position;
                // Only the Allowed status enables the action; every other status disables it.
                var optionAllowToView = currentPosition.GetExerciseStatus() == com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus.Allowed;
                // The menu item at index 45 is the one toggled; its enabled state, tooltip and the
                // help icon all follow the same flag.
                menu.Items[45].Enabled = optionAllowToView;
                // The tooltip carries the localized reason text when the action is allowed and is
                // cleared otherwise.
                menu.Items[45].ToolTip = optionAllowToView ? AppContext2.MenuState.GetReason(com.TalnoNor.Trading.IsAllowedResponceReason.OptionExerciseRequested).GetText() : null;
                menu.ShowHelpIcon = optionAllowToView;
            }
        }

        /// <summary>
        /// The unique key of the position serves as the row identity in the table.
        /// </summary>
        public static string GetPositionId(Calendar.Order pos)
        {
            return pos.GetUniqueKey();
        }

        public virtual string ItemId
        {
            // Without a position the row id is an empty string, so several empty items would share
            // the same id.
            get { return pos == null ? "" : GetPositionId(pos); }
        }

        /// <summary>
        /// Returns number of columns, for row-based table.
        /// </summary>
        public virtual int ColumnCount()
        {
            // Extra columns beyond this count are answered from extraValues and extraLabels in
            // getValue and getColumnLabel.
            return columnParams.Length;
        }

        /// <summary>
        /// Sort comparison type per column, indexed by the same column number as getValue; the
        /// trailing comments name each column.
        /// </summary>
        private static QuickTableComparingType[] ColumnsComparerType = new QuickTableComparingType[]
		{
			QuickTableComparingType.String, // Symbol
			QuickTableComparingType.String, // Account
			QuickTableComparingType.Double, // Qunatity
			QuickTableComparingType.Double, // Basis
			QuickTableComparingType.String, // ExpDate
			QuickTableComparingType.Double, // Strike
			QuickTableComparingType.String, // Position number
			QuickTableComparingType.String, // Operation
			QuickTableComparingType.DateTime, // Date/Time
			QuickTableComparingType.Double, // Current Price
			QuickTableComparingType.Double, // Stop Level
			QuickTableComparingType.Double, // Profit limit
			QuickTableComparingType.Double, // Profit (USD)
			QuickTableComparingType.Double, // Swaps
			QuickTableComparingType.Double, // Exposition
			QuickTableComparingType.Double, // Commission
			QuickTableComparingType.String, // Comments
			QuickTableComparingType.String, // Route
			QuickTableComparingType.String, // Type
			QuickTableComparingType.Double, // Updates
			QuickTableComparingType.String, // Login
			QuickTableComparingType.String, // Description
			QuickTableComparingType.Double, // Used Margin
			QuickTableComparingType.Double, // PL in ticks
			QuickTableComparingType.Double, // Net PL
			QuickTableComparingType.String, // Group id
			QuickTableComparingType.String, // User group
			QuickTableComparingType.Double, // Init required
			QuickTableComparingType.Double, // Margin required
			QuickTableComparingType.Double, // Margin surplus
			QuickTableComparingType.Double, // Position Value
			QuickTableComparingType.Double, // Profit in instrument currency
			QuickTableComparingType.Double, // Commission in instrument currency
			QuickTableComparingType.Double, // Net P&L in instrument currency
			QuickTableComparingType.Double, // Stop Loss value
			QuickTableComparingType.Double, // Realized P&L
			QuickTableComparingType.Double, // Realized P&L in instrument currency
			QuickTableComparingType.Double, // greek(Delta)
			QuickTableComparingType.Double, // greek(Gamma)
			QuickTableComparingType.Double, // greek(Vega)
			QuickTableComparingType.Double, // greek(Theta)
			QuickTableComparingType.Double, // greek(IV)
			QuickTableComparingType.Double, // greek(Rho)
			QuickTableComparingType.String, // Product type
			QuickTableComparingType.String, // AvailableForSell
			QuickTableComparingType.String, // Close
			QuickTableComparingType.Double, // CostBase
			QuickTableComparingType.String, // SpreadId
			QuickTableComparingType.String, // ExchangeTrading
			QuickTableComparingType.String, // SpreadName
			QuickTableComparingType.String, // StopLimit Price
			QuickTableComparingType.Double, // Target
		};

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Any index past the table, such as column 52 or an extra column, falls back to Double
            // comparison.
            if (columnIndex < ColumnsComparerType.Length)
                return ColumnsComparerType[columnIndex];

            return QuickTableComparingType.Double;
        }

        /// <summary>
        /// Returns the position size in lots when the session shows quantities in lots, otherwise
        /// in units (amount times lot size). The result carries no sign; getValue applies the
        /// direction. A null position gives 0.
        /// </summary>
        public static double GetVolume(Calendar.IPosition FPosition, AppContext2.SessionSettings sessionSettings)
        {
            if (FPosition != null)
            {
                // The explicit double-to-decimal conversion keeps at most 15 significant digits,
                // so an amount of 0.1 with lot size 3 gives 0.3 instead of 0.30000000000000004.
                if (!sessionSettings.IsQuantityInLots())
                    return (double)(decimal)(FPosition.Amount * FPosition.GetInstrument().LotSize);
                else
                    return FPosition.Amount;
            }
            return 0;
        }


        /// <summary>
        /// Recomputes implied volatility and the greeks from scratch on every call and returns the
        /// one named by type. When there is no cache, position or instrument, or the implied
        /// volatility comes out as 0, delta stays 1 and the other greeks stay 0.
        /// </summary>
        double GetGreek(string type, DataCache greeksCache)
        {
            double res = 0;

            double delta = 1;
            double gamma = 0;
            double vega = 0;
            double theta = 0;
            double rho = 0;
            if (greeksCache != null && pos != null && pos.GetInstrument() != null)
            {
                Calendar.Instrument2 inst = pos.GetInstrument();
                // A PutCall value of 0 is treated as a call; any other value as a put.
                bool isCall = inst.PutCall == 0;
                // The forward price is the last price of the forward base instrument for the
                // position's account, or 0 when there is no such instrument.
                double forwardPrice = inst.ForwardBaseInstrument != null ? inst.ForwardBaseInstrument.Level1.getLastPrice(pos.GetAccount()) : 0;
                TimeSpan ts = inst.ExpDate - Utils.GetServerTime();
                // Days to expiry are truncated and then increased by one: 2.4 days gives 3, and an
                // expiry half a day in the past (TotalDays -0.5) truncates to 0 and gives 1.
                int days = (int)ts.TotalDays + 1;
                // Implied volatility is solved from the position's current price; a result of 0 is
                // taken as "no volatility" and skips the greek formulas below.
                res = Greeks.OptionCalculator.ImpliedVolatility(isCall, 0, forwardPrice, inst.StrikePrice, days, pos.GetCurrentPrice(), greeksCache.RiskFreeRate);

                if (res != 0)
                {
                    delta = Greeks.OptionCalculator.Delta(isCall, 0, forwardPrice, inst.StrikePrice, days, res, greeksCache.RiskFreeRate);
                    gamma = Greeks.OptionCalculator.Gamma(0, forwardPrice, inst.StrikePrice, days, res, greeksCache.RiskFreeRate);
                    vega = Greeks.OptionCalculator.Vega(0, forwardPrice, inst.StrikePrice, days, res, greeksCache.RiskFreeRate);
                    theta = Greeks.OptionCalculator.Theta(isCall, 0, forwardPrice, inst.StrikePrice, days, res, greeksCache.RiskFreeRate);
                    rho = Greeks.OptionCalculator.Rho(isCall, 0, forwardPrice, inst.StrikePrice, days, res, greeksCache.RiskFreeRate);

                    // Side 10000 gives a multiplier of plus the amount, any other side minus the
                    // amount; for example, an amount of 5 on another side scales delta by -5.
                    double multiplier = (pos.GetSide() == 10000 ? 1 : -1) * pos.Amount;

                    // Delta, gamma, vega and theta are scaled to the position size; rho and the
                    // volatility itself are left unscaled.
                    delta = delta * multiplier;
                    gamma = gamma * multiplier;
                    vega = vega * multiplier;
                    theta = theta * multiplier;
                }
            }

            // Names are matched exactly and case-sensitively ("IV" in capitals, the rest in lower
            // case); any other name returns 0.
            switch (type)
            {
                case "IV":
                    return res;

                case "delta":
                    return delta;

                case "gamma":
                    return gamma;

                case "vega":
                    return vega;

                case "theta":
                    return theta;

                case "rho":
                    return rho;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the raw cell value for a column. Numeric columns mostly return double or a boxed
        /// nullable double, and a nullable value with no result comes back as null. Text columns
        /// return strings, and a missing position gives 0 or an empty string.
        /// </summary>
        public virtual object getValue(int column)
        {
            // Extra columns beyond the static table are served from extraValues without touching
            // the position.
            if (column >= columnParams.Length && extraValues.ContainsKey(column))
            {
                return extraValues[column];
            }

            // All six greeks are computed before the switch, so they run for every column, not
            // only for the greek columns.
            double iv = GetGreek("IV", greeksDataCache);
            double theta = GetGreek("theta", greeksDataCache);
            double vega = GetGreek("vega", greeksDataCache);
            double delta = GetGreek("delta", greeksDataCache);
            double gamma = GetGreek("gamma", greeksDataCache);
            double rho = GetGreek("rho", greeksDataCache);

            switch (column)
            {
                case 0:
                    return pos == null || pos.GetInstrument() == null ? "" : pos.GetInstrument().DisplayName;

                case 1:
                    return pos == null ? null : (object)pos.GetAccount();

                case 2:
                    {
                        // Side 10001 makes the quantity negative; any other side, or no position,
                        // leaves it positive.
                        int dir = pos != null && pos.GetSide() == 10001 ? -1 : 1;
                        // DateFormatter is passed as the session settings, so the lots or units
                        // choice follows it.
                        return GetVolume(pos, DateFormatter) * dir;
                    }

                case 3:
                    return pos != null ? pos.Price : 0;

                case 4:
                    if (pos != null)
                    {
                        DateTime date;
                        // An expiry year of 2000 or earlier is treated as "no expiry" and the cell
                        // is empty.
                        if (pos != null && pos.GetInstrument() != null && pos.GetInstrument().ExpDateReal.Year > 2000)
                            date = DateFormatter.ConvertTime(pos.GetInstrument().ExpDateReal, pos.DataCache);
                        else
                            return "";

                        // Futures, forwards and CFD futures show the converted expiry month with
                        // the day from DateHelper.GetExpirationDay; options show the converted
                        // date as it is; other types fall through to an empty string.
                        if (pos.IsFuture() || pos.IsForward() || pos.IsCfdFuture())
                            return Utils.FormatDate(new DateTime(date.Year, date.Month, Localization.DateHelper.GetExpirationDay(date.Year, date.Month, date.Day)));
                        else if (pos.IsOption())
                            return Utils.FormatDate(date);

                    }
                    return "";

                case 5:
                    // A strike that is zero or negative is shown as 0.
                    if (pos != null && pos.GetStrike() > 0)
                    {
                        return pos.GetStrike();
                    }
                    else
                    {
                        return 0d;
                    }
                case 6:
                    return pos == null ? "" : pos.GetPositionNumber();

                case 7:
                    return pos == null ? "" : pos.GetOperationText(false, true, DateFormatter);

                case 8:
                    // Without a position the cell falls back to the current server time instead of
                    // an open time.
                    return pos != null ? DateFormatter.ConvertTime(pos.GetOpenTime(), pos.DataCache) : Utils.GetServerTime();

                case 9:
                    // With no quote the current price is 0, which keeps sorting and totals
                    // numeric; getColumnLabel shows the placeholder text instead.
                    return pos != null && pos.HasQuote ? Utils.RoundPrice(pos.GetCurrentPrice(), 0) : 0;

                case 10:
                    // For a stop-loss order of type 10033 this column shows the stop-limit price,
                    // and column 50 shows that order's price; other order types show their price
                    // here.
                    if (pos?.GetStopLossOrder() != null)
					{
                        if (pos.GetStopLossOrder().GetOrderType() == 10033)
                            return pos.GetStopLossOrder().GetStopLimitPrice();
						else
							return pos.GetStopLossOrder().Price;
					}
                    return 0d;

                case 11:
                    {
                        if (pos != null)
                        {
                            if (pos?.GetTakeProfitOrder() != null)
                            {
                                return pos.GetTakeProfitOrder().Price;
                            }
                            return 0d;
                        }
                        else
                        {
                            return 0d;
                        }
                    }
                case 12:
                    // Profit counts only when a quote exists; otherwise it is 0, so rows without a
                    // quote add nothing to the total.
                    return pos != null && pos.HasQuote ? TruncatePrice(pos.GetProfit(IsEnabledForUser)) : 0;

                case 13:
                    // Swaps may still be unknown; TruncatePrice passes a null through, so the
                    // boxed cell value is null in that case.
                    return pos != null ? TruncatePrice(pos.GetSwaps(IsEnabledForUser)) : new double?(0);

                case 14:
                    return pos != null ? TruncatePrice(pos.GetExposition(IsEnabledForUser)) : 0;
                case 15:
                    // Commission is negated so that a charge appears as a negative amount; a null
                    // commission stays null.
                    return pos != null ? -TruncatePrice(pos.GetCommission(IsEnabledForUser)) : new double?(0);


                case 16:
                    return pos == null ? "" : pos.GetComment();

                case 17:
                    return pos == null ? "" : pos.GetRoute();

                case 18:
                    if (pos != null && pos.GetInstrument() != null && pos.DataCache != null)
                    {
                        return Utils.GetInstrumentTypeName(pos.GetInstrument(), DateFormatter);
                    }
                    else
                    {
                        return "";
                    }
                case 19:
                    if (pos != null)
                    {
                        if (pos?.GetStopLossOrder() != null)
                        {
                            // The trailing offset of the stop-loss order; getColumnLabel shows it
                            // only for stop orders of type 10034.
                            return pos.GetStopLossOrder().GetTrailingOffset();
                        }
                        else
                        {
                            return 0d;
                        }
                    }
                    else
                    {
                        return 0d;
                    }
                case 20:
                    {
                        if (pos != null)
                        {
                            Account ac = pos.GetAccount();
                            if (ac != null)
                                return ac.UserLogin;
                            return "";
                        }
                        return "";
                    }
                case 21:
                    if (pos != null && pos.GetInstrument() != null)
                        return Position.GetInstrument().getCompanyName();
                    return "";
                case 22:
                    {
                        if (pos == null)
                            return 0d;

                        // When single currency is off and an account exists, used margin is
                        // divided by the account cross price: a margin of 200 at a cross price of
                        // 1.25 gives 160.
                        return (!IsEnabledForUser && Position.GetAccount() != null) ? Position.GetUsedMargin() / Position.GetAccount().getCrossPrice() : Position.GetUsedMargin();
                    }


                case 23:


                    if (pos != null && pos.HasQuote)
                    {
                        int dir = 1;
                        if (pos.GetSide() != 10000)
                            dir = -1;
                        // Ticks between current and open price, with the direction negative for
                        // any side other than 10000.
                        return (double)Calendar.NumberFormat.CalculateTicks(pos.GetInstrument(), pos.GetCurrentPrice(), pos.Price, dir);
                    }

                    return 0d;


                case 24:
                    return pos != null && pos.HasQuote ? TruncatePrice(pos.GetNetProfit(IsEnabledForUser)) : new double?(0);

                case 25:
                    if (pos != null)
                    {
                        // The dealer id is returned as text so that the column sorts and displays
                        // as a string, matching its String comparer type.
                        if (pos.HasDealerId())
                        {
                            long temp = pos.GetDealerId();
                            return temp.ToString();
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                case 26:
                    // Returns the group name cached by SetLastGroupId rather than looking it up on
                    // each read.
                    if (lastGroupId != null)
                        return lastGroupId;
                    return "";



                case 27:

                    return pos != null ? pos.GetInitialMargin(IsEnabledForUser) : 0;

                case 28:

                    return pos != null ? pos.GetMaintenanceMargin(IsEnabledForUser) : 0;

                case 29:
                    if (pos != null)
                    {
                        // Margin surplus is initial margin minus maintenance margin plus the
                        // adjustment: 1000 - 600 + 50 gives 450.
                        double final = pos.GetInitialMargin(IsEnabledForUser) - pos.GetMaintenanceMargin(IsEnabledForUser);
                        double? swaps = pos.GetMarginAdjustment(IsEnabledForUser);

                        // A null adjustment makes the whole cell null, which getColumnLabel shows
                        // as the calculating text.
                        if (swaps == null)
                            return null;

                        return final + swaps.Value;
                    }
                    else
                    {
                        return 0d;
                    }
                case 30:
                    return pos != null ? TruncatePrice(pos.GetPositionValue(IsEnabledForUser)) : 0;

                case 31:
                    // Profit, taken with single currency off, is divided by the bid cross price of
                    // the profit currency: a profit of 110 at a cross price of 1.1 gives 100.
                    return pos != null ? pos.GetProfit(false) / pos.DataCache.CrossRates.GetCrossPrice(pos.GetProfitCurrency(), Calendar.PriceType.Bid) : 0;

                case 32:
                    {
                        if (pos == null)
                            return new double?(0);
                        // The commission, taken with single currency off, is negated for display;
                        // a null value stays null.
                        double? pl = pos.GetCommission(false);
                        return pl == null ? null : (double?)(-pl.GetValueOrDefault());
                    }
                case 33:
                    {
                        if (pos == null || !pos.HasQuote)
                            return new double?(0);
                        // Net result in the profit currency is the converted profit minus the
                        // commission: 110 / 1.1 - 3 gives 97. Both must be known, or the cell is
                        // null.
                        double? swaps = pos.GetProfit(false) / pos.DataCache.CrossRates.GetCrossPrice(pos.GetProfitCurrency(), Calendar.PriceType.Bid);
                        double? netProfit = pos.GetCommission(false);

                        if (netProfit == null)
                            return null;

                        return swaps.Value - netProfit;
                    }
                case 34:
                    // Stop-loss value. Like the neighbouring columns, a missing pos gives 0.
                    return pos != null ? TruncatePrice(!IsEnabledForUser && Position.GetAccount() != null ? CalculatePL() / Position.GetAccount().getCrossPrice() : CalculatePL()) : 0d;

                case 35:
                    return pos != null ? pos.GetRealizedPnL() : 0;
                case 36:
                    // Realized P&L is converted to the profit currency with the bid cross price,
                    // the same way as column 31.
                    return pos != null ? pos.GetRealizedPnL() / pos.DataCache.CrossRates.GetCrossPrice(pos.GetProfitCurrency(), Calendar.PriceType.Bid) : 0;
                case 37:
                    // The greek columns return the values computed before the switch: 37 delta, 38
                    // gamma, 39 vega, 40 theta, 41 implied volatility and 42 rho.
                    return delta;
                case 38:
                    return gamma;
                case 39:
                    return vega;
                case 40:
                    return theta;
                case 41:
                    return iv;
                case 42:
                    return rho;
                case 43:
                    // Product type name for the instrument, or empty when there is no instrument.
                    return pos?.GetInstrument() == null ? "" : Calendar.NumberFormat.GetProductTypeName(pos.GetInstrument(), pos.ProductType);
                case 44:
                    // The amount available for sale is multiplied by the lot size when quantities
                    // are not shown in lots, and it is already formatted as text here, so its
                    // label passes straight through.
                    return pos == null ? "" : pos.FDataCache.FormatAmount(pos.Instrument, pos.GetAvailableForSell() * (!DateFormatter.IsQuantityInLots() ? pos.GetInstrument().LotSize : 1), DateFormatter.IsQuantityInLots(), pos.ProductType);
                case 45:
                    // Column 45 holds no value of its own.
                    return "";
                case 46:
                    // Cost base, or 0 when there is no position or no value.
                    return pos?.GetCostBase(IsEnabledForUser) ?? 0d;

                case 47:
                    return "";

                case 48:
                    // Trading exchange of the instrument, or an empty string when the position or
                    // instrument is missing.
                    return pos?.GetInstrument()?.TradingExchange ?? string.Empty;

                case 49:
                    return "";

                case 50:
                    // Only stop-loss orders of type 10033 fill this column; all others give 0.
                    if (pos?.GetStopLossOrder()?.GetOrderType() == 10033)
                        return pos.GetStopLossOrder().Price;
                    else
                        return 0d;

                case 51:
                    // Columns 51 and 52 always return 0, and GetColumnParams always hides them.
                    return 0d;

                case 52:
                    return 0d;

                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the display text and hands the raw value out through o. Cases that return inside
        /// the switch format their own text. Cases that break out, and columns without a case, fall
        /// through to generic formatting by the runtime type of the value.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            if (column >= columnParams.Length && extraLabels.ContainsKey(column))
            {
                o = extraValues[column];
                return extraLabels[column];
            }

            // The raw value is fetched before the switch, which also repeats the greek
            // calculations on every label request.
            o = getValue(column);

            switch (column)
            {
                case 3:
                    if (pos != null)
                        return pos.GetInstrument().formatPricePrecision(pos.Price);
                    return "0";

                case 2:
                    // The label drops the sign with Math.Abs, while the signed number stays in o
                    // for the caller.
                    if (o is double && pos != null && pos.FDataCache != null)
                        return pos.FDataCache.FormatAmount(pos.Instrument, Math.Abs((double)o), DateFormatter.IsQuantityInLots(), pos.ProductType);
                    return o.ToString();

                case 5:
                    if (pos != null && pos.GetStrike() > 0)
                        return pos.GetInstrument().formatPrice(pos.GetStrike(), true);
                    return "";

                case 6:
                    // Aggregated positions show an empty position number; other positions break
                    // out to the generic formatting below.
                    if (pos != null && pos.IsAggregated())
                        return string.Empty;
                    break;

                case 7:
                    return o.ToString();

                case 9:
                    // A missing position or missing quote is turned into NaN, so both cases show
                    // the placeholder text before pos is dereferenced.
                    if (double.IsNaN(pos != null && pos.HasQuote ? pos.GetCurrentPrice() : double.NaN))
                        return wrongPriceString;
                    return pos.GetInstrument().formatPrice(pos.GetCurrentPrice(), true);

                case 10:
                    if (pos != null && pos.GetStopLossOrder() != null)
                    {
                        if (pos.GetStopLossOrder().GetOrderType() == 10033)
                        {
                            // Writing the test as not-greater-than-zero also treats NaN as empty,
                            // because any comparison with NaN is false.
                            if (!(pos.GetStopLossOrder().GetStopLimitPrice() > 0))
                                return string.Empty;
                            return pos.GetInstrument().formatPrice(pos.GetStopLossOrder().GetStopLimitPrice(), true);
                        }
                        if (!(pos.GetStopLossOrder().Price > 0))
                            return string.Empty;
                        return pos.GetInstrument().formatPrice(pos.GetStopLossOrder().Price, true);
                    }
                    return string.Empty;

                case 11:
                    if (pos != null && pos.GetTakeProfitOrder() != null && pos.GetTakeProfitOrder().Price > 0)
                        return pos.GetInstrument().formatPrice(pos.GetTakeProfitOrder().Price, true);
                    return "";

                case 12:
                    if (pos == null || !pos.HasQuote)
                        return wrongPriceString;
                    // The label uses GetProfit(true), while getValue passes the IsEnabledForUser
                    // flag.
                    return FormatPriceValue(pos != null ? pos.GetProfit(true) : 0);

                case 13:
                    if (pos != null)
                    {
                        // Swaps that are still null show the localized calculating text.
                        double? swaps = pos.GetSwaps(true);
                        if (swaps.HasValue)
                            return FormatPriceValue(swaps.Value);
                        return Localization.Localizer.GetString("general.Calculating");
                    }
                    return "";

                case 14:
                    if (pos != null && pos.GetAccount() != null)
                        return FormatPriceValue(pos.GetExposition(true));
                    return string.Empty;

                case 15:
                    if (pos != null)
                    {
                        double? commission = pos.GetCommission(true);
                        if (!commission.HasValue)
                            return Localization.Localizer.GetString("general.Calculating");
                        // Negated to match the sign used in getValue.
                        return FormatPriceValue(-commission.Value);
                    }
                    return string.Empty;

                case 19:
                    // The trailing offset is shown only for stop-loss orders of type 10034 that
                    // have a positive price.
                    if (pos != null && pos.GetStopLossOrder() != null && pos.GetStopLossOrder().Price > 0 && pos.GetStopLossOrder().GetOrderType() == 10034)
                        return pos.GetInstrument().formatPrice(pos.GetStopLossOrder().GetTrailingOffset(), true);
                    return "";

                case 22:
                    // The label shows the unconverted used margin through the account's truncating
                    // formatter.
                    if (pos != null && pos.GetAccount() != null)
                        return pos.GetAccount().formatTruncatePrice(pos.GetUsedMargin());
                    return "";

                case 23:
                    if (pos == null || !pos.HasQuote)
                        return wrongPriceString;
                    // The tick count is formatted as an instrument offset, followed by a unit word
                    // chosen by Utils.OffsetMode: points in point mode, otherwise ticks.
                    if (o is double)
                    {
                        string ticks = pos.Instrument != null ? pos.Instrument.formatOffset((double)o, false, false) : ((double)o).ToString();
                        string unit = Utils.OffsetMode == OffsetModeView.Points
                            ? Localization.Localizer.GetString("panel.positions.PL_ticks.points")
                            : Localization.Localizer.GetString("panel.positions.PL_ticks.ticks");
                        return ticks + " " + unit;
                    }
                    return "";

                case 24:
                    {
                        if (pos == null || !pos.HasQuote)
                            return wrongPriceString;
                        double? netPl = pos.GetNetProfit(true);
                        if (netPl.HasValue)
                            return FormatPriceValue(netPl.Value);
                        return Localization.Localizer.GetString("general.Calculating");
                    }

                case 27:
                    if (pos != null && pos.GetAccount() != null)
                        return pos.GetAccount().formatTruncatePrice(pos.GetInitialMargin(true));
                    return "";

                case 28:
                    if (pos != null && pos.GetAccount() != null)
                        return pos.GetAccount().formatTruncatePrice(pos.GetMaintenanceMargin(true));
                    return "";

                case 29:
                    if (pos != null && pos.GetAccount() != null)
                    {
                        // A null adjustment shows the calculating text; otherwise the same sum as
                        // in getValue is formatted through the account.
                        double? adjustment = pos.GetMarginAdjustment(true);
                        if (adjustment.HasValue)
                            return pos.GetAccount().formatTruncatePrice(pos.GetInitialMargin(true) - pos.GetMaintenanceMargin(true) + adjustment.Value);
                        return Localization.Localizer.GetString("general.Calculating");
                    }
                    return "";

                case 30:
                    if (pos != null && pos.GetAccount() != null)
                        return FormatPriceValue(pos.GetPositionValue(true));
                    return string.Empty;

                case 32:
                    // Column 32 needs only a position; a null value becomes the calculating text
                    // in FormatInProfitCurrency.
                    if (pos != null)
                        return FormatInProfitCurrency(o);
                    return "";

                case 31:
                // Columns 31 and 33 are price-based, so a missing quote shows the placeholder
                // text.
                case 33:
                    if (pos == null || !pos.HasQuote)
                        return wrongPriceString;
                    return FormatInProfitCurrency(o);

                case 34:
                    // Aggregated positions show no stop-loss value.
                    if (pos != null && pos.GetAccount() != null && !Position.IsAggregated())
                        return FormatPriceValue(CalculatePL());
                    return string.Empty;

                case 35:
                    if (pos == null)
                        return wrongPriceString;
                    // Realized P&L is formatted by the account without any currency conversion.
                    return pos.GetAccount().formatTruncatePrice(pos.GetRealizedPnL());

                case 36:
                    if (pos == null)
                        return wrongPriceString;
                    return FormatInProfitCurrency(o);

                case 37:
                    // Delta shows "---" only when it is exactly -1; gamma, vega, theta and rho
                    // show it only when they are exactly 0.
                    return FormatGreek((double)o, -1);

                case 38:
                case 39:
                case 40:
                case 42:
                    return FormatGreek((double)o, 0);

                case 41:
                    {
                        double volatility = (double)o;
                        // Exactly 1e-05 shows "---"; any other value uses the P3 format, which
                        // multiplies by 100, so 0.2534 appears as 25.340 with the culture's
                        // percent sign.
                        if (volatility == 1e-05)
                            return "---";
                        return volatility.ToString("P3");
                    }

                case 46:
                    // Cost base is taken with single currency on and formatted in the position's
                    // asset.
                    return FormatPriceValue(pos?.GetCostBase(true) ?? 0d);

                case 50:
                    if (pos?.GetStopLossOrder()?.GetOrderType() == 10033)
                    {
                        if (!(pos.GetStopLossOrder().Price > 0))
                            return string.Empty;
                        return pos.GetInstrument().formatPrice(pos.GetStopLossOrder().Price, true);
                    }
                    return string.Empty;

                case 51:
                case 52:
                    // Columns 51 and 52 always show empty text.
                    return string.Empty;
            }

            // Generic formatting: strings pass through, int and double go through the instrument's
            // price formatter, and DateTime uses its default ToString. Other objects, such as the
            // account in column 1, use ToString, and null gives an empty string.
            if (pos != null && pos.GetInstrument() != null)
            {
                if (o is string)
                    return o.ToString();
                else if (o is int)
                    return pos.GetInstrument().formatPrice((int)o);
                else if (o is double)
                    return pos.GetInstrument().formatPrice((double)o, true);
                else if (o is DateTime)
                    return ((DateTime)o).ToString();
            }
            if (o == null)
                return "";
            else
                return o.ToString();
        }

        /// <summary>
        /// A null value shows the calculating text. If the profit currency is a known asset, that
        /// asset formats the value; otherwise the value gets two decimals plus the currency code,
        /// so 97 becomes "97.00" followed by the code. The value must be a boxed double.
        /// </summary>
        private string FormatInProfitCurrency(object value)
        {
            if (value == null)
                return Localization.Localizer.GetString("general.Calculating");
            Asset asset = AppContext2.AppContext.CurrentUser().CurrentServer.DCache.GetAsset(pos.GetProfitCurrency());
            if (asset != null)
                return asset.formatPrice((double)value);
            return string.Format("{0:N2}", value) + " " + pos.GetProfitCurrency();
        }

        /// <summary>
        /// The empty sentinel is matched by exact equality; other values are formatted with a
        /// precision taken from Utils.GetPrecision(value, 2, 4).
        /// </summary>
        private static string FormatGreek(double value, double emptyValue)
        {
            if (value == emptyValue)
                return "---";
            return Calendar.NumberFormat.FormatDouble(value, Utils.GetPrecision(value, 2, 4));
        }

        /// <summary>
        /// Computes the profit or loss if the stop loss were hit, in the account's base-currency
        /// balance. A position without a stop-loss order gives 0, and any exception is logged and
        /// also gives 0.
        /// </summary>
        private double CalculatePL()
        {
            decimal pl = 0;
            try
            {
                if (pos != null)
                {
                    // Quantity in units: the amount times the lot size. A NaN or infinite value
                    // makes the decimal cast throw, and the catch below turns that into 0.
                    decimal qty = (decimal)(this.Position.Amount * this.Position.Instrument.LotSize);
                    AssetBalance assetBalance = pos.GetAccount().GetAssetBalanceByName(pos.GetAccount().BaseCurrency);
                    if (this.Position.GetStopLossOrder() != null)
                    {
                        // The difference between open and stop price, not the stop level, is
                        // passed as the price argument: an open price of 1.2000 and a stop of
                        // 1.1950 give 0.0050.
                        decimal currentUnitPrice = (decimal)this.Position.GetOpenPrice() - (decimal)this.Position.GetStopLossOrder().Price;
                        pl = Utils.CalculateProfit(this.Position.GetInstrument(), this.Position.GetAccount(), assetBalance, this.Position.GetSide(), qty, this.Position.GetOpenPrice(), currentUnitPrice, this.Position.ProductType, this.Position.OpenCrossRate, true);
                    }
                }
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
            return (double)pl;
        }

        /// <summary>
        /// Formats a money amount in the position's asset and returns null without a position. For
        /// multi-asset accounts it uses the asset named by the instrument's Exp2, or the raw number
        /// followed by Exp2 when that asset is unknown. Other account types rely on CurrentAsset to
        /// resolve an asset.
        /// </summary>
        public string FormatPriceValue(double value)
        {
            if (pos == null)
                return null;

            Asset ass = CurrentAsset;

            if (pos.GetAccount().AccountType == AccountType.MultiAsset)
            {
                if (ass == null)
                    return value + " " + pos.GetInstrument().Exp2;
                return ass.formatPrice(value);
            }

            return ass.formatTruncatePrice(value);
        }

        /// <summary>
        /// Truncates through the current asset, or returns the value unchanged when no asset
        /// resolves.
        /// </summary>
        public double TruncatePrice(double value)
        {
            Asset ass = CurrentAsset;
            if (ass != null)
                return ass.TruncatePrice(value);
            return value;
        }

        /// <summary>
        /// A null input is returned as null, so "not yet known" survives truncation.
        /// </summary>
        public double? TruncatePrice(double? value)
        {
            if (value != null && value.HasValue)
                return TruncatePrice(value.Value);

            return value;
        }

        /// <summary>
        /// For multi-asset accounts, this is the asset named by the instrument's Exp2, taken from
        /// the server cache. Otherwise it is the asset of the balance chosen for the instrument and
        /// for whether the side is 10000, falling back to the account's default balance. It is null
        /// when nothing matches.
        /// </summary>
        private Asset CurrentAsset
        {
            get
            {
                if (Position == null)
                    return null;

                if (pos.GetAccount().AccountType == AccountType.MultiAsset)
                {
                    if (pos.GetInstrument() != null && AppContext2.AppContext.CurrentUser().CurrentServer.DCache != null)
                        return AppContext2.AppContext.CurrentUser().CurrentServer.DCache.GetAsset(pos.GetInstrument().Exp2);
                    else
                        return null;
                }
                else
                {
                    AssetBalance ab = pos.GetAccount().GetAssetBalanceCorrect(pos.Instrument, pos.GetSide() == 10000);

                    if (ab == null)
                        ab = pos.GetAccount().assetBalanceDefault;

                    if (ab == null)
                        return null;

                    return ab.Asset;
                }
            }
        }


        /// <summary>
        /// Optional listeners for item updates.
        /// </summary>
        public virtual void addItemListener(HotKeys.IItemListener listener)
        {
            // Duplicates are ignored, so each listener is called at most once per fireUpdate.
            if (!itemListeners.Contains(listener))
            {
                itemListeners.Add(listener);
            }
        }

        /// <summary>
        /// Optional listeners for item updates.
        /// </summary>
        public virtual void removeItemListener(HotKeys.IItemListener listener)
        {
            // Removing a listener that was never added does nothing.
            if (itemListeners.Contains(listener))
            {
                itemListeners.Remove(listener);
            }
        }

        /// <summary>
        /// Fire update to item listeners when some property on item changes.
        /// </summary>
        public virtual void fireUpdate()
        {

            // The list is created in the constructors; this check only guards against it being
            // null.
            if (itemListeners == null)
                return;

            // The loop uses indexes over the live list and skips null entries.
            for (int i = 0; i < itemListeners.Count; i++)
            {
                if (itemListeners[i] != null)
                    itemListeners[i].updateItem(this);
            }
        }

        /// <summary>
        /// Returns null for indexes past the table. Otherwise it applies the visibility rules to
        /// the column's entry and returns it.
        /// </summary>
        public virtual HotKeys.ColumnParams GetColumnParams(int i)
        {
            if (columnParams.Length <= i)
            {
                return null;
            }

            // This is the shared static entry, so the flags set below apply to every PositionItem;
            // a flag set only on a condition, such as ShowTotal, is never reset.
            HotKeys.ColumnParams column = columnParams[i];
            // Menu order comes from the column's position in sortedMenu.
            column.MenuIndex = GetMenuIndex(column.HeaderKey);

            //Global visiblility rules
            if (i == 17)
            {
                // The route column is shown to users with the positions-admin function, or when
                // branding settings show routes.
                column.Hidden = !AppContext2.AppContext.CurrentUser().CurrentServer.IsAllowed("FUNCTION_POSITIONSADMIN", null) && !AppContext2.BrandingSettings.ShowRoutes();
            }
            if (i == 19)
            {
                // Columns 16, 19 and 22 are always hidden here.
                column.Hidden = true;
            }
            if (i == 16)
            {
                column.Hidden = true;
            }
            if (i == 22)
            {
                column.Hidden = true;
            }
            if (i == 9)
            {
                // The current price column is set to blink.
                column.Blinking = true;
            }

            if (i == 27 || i == 28 || i == 29)
            {
                // Margin columns 27 to 29 are always hidden.
                column.Hidden = true;
            }

            // The permission check uses the session's user when DateFormatter is set, otherwise
            // the user from the server cache.
            User us = null;
            if (DateFormatter == null)
                us = AppContext2.AppContext.CurrentUser().CurrentServer.DCache.User;
            else
                us = DateFormatter.User;

            bool canSeeDealerIP = AppContext2.AppContext.CurrentUser().CurrentServer.HasPermission("FUNCTION_USERSADMIN", us);

            // The user group column follows the users-admin permission.
            if (i == 26)
                column.Hidden = !canSeeDealerIP;

            // The group id column is shown to users with the positions-admin function or to
            // dealers.
            if (i == 25)
                column.Hidden = !AppContext2.AppContext.CurrentUser().CurrentServer.IsFunctionAllowed("FUNCTION_POSITIONSADMIN") && !AppContext2.OrderService.IsDealer(AppContext2.AppContext.CurrentUser().GetSession().Connection.User);
            
            // Totals are shown for quantity, stop level, columns 12 to 15, columns 22 to 30, and
            // column 50.
            if ((i >= 12 && i <= 15) || (i >= 22 && i <= 30) || i == 2 || i == 10 || i == 50)
                column.ShowTotal = true;

            if (i == 5 || i == 20 || i == 13 || i == 15 || i == 24)
            {
                // The hide-extended setting can hide columns 5, 13, 15, 20 and 24, but never shows
                // them again.
                if (Utils.HideExtendedColumns)
                    column.Hidden = true;
            }

            // The stop-loss value column requires the FUNCTION_SLTP rule for the current user.
            if (i == 34)
                column.Hidden = !AppContext2.AppContext.CurrentUser().CurrentServer.DCache.GetRules().isAllowedForMyUser("FUNCTION_SLTP");

            if (i == 43)
                column.Hidden = !Utils.ShowProductType;

            // Greek columns 37 to 42 are hidden when there is no greeks cache.
            if (greeksDataCache == null && i > 36 && i < 43)
            {
                column.Hidden = true;
            }

            if (i == 47 || i == 49)
            {
                // Columns 47 and 49, which only ever return empty values, are always hidden.
                column.Hidden = true;
            }

            if (i == 45 && Utils.HideExtendedColumns)
            {
                // The column at index 45, whose value is always empty, is hidden by the
                // hide-extended setting.
                column.Hidden = true;
            }

            if (i == 51 || i == 52)
            {
                column.Hidden = true;
            }

            return column;
        }

        /// <summary>
        /// Per-column metadata. The array order defines the column numbers used by getValue,
        /// getColumnLabel, ColumnsComparerType and the index checks in GetColumnParams. The header
        /// key is also what GetMenuIndex looks up; the last entry sits at index 52.
        /// </summary>
        private static HotKeys.ColumnParams[] columnParams = new HotKeys.ColumnParams[] {
            new HotKeys.ColumnParams("panel.positions.Symbol",70,HotKeys.ColumnAlignment.left,true,true,true,false,true,0,30,HotKeys.ColumnFormat.symbol,true),
            new HotKeys.ColumnParams("panel.positions.Account",70,HotKeys.ColumnAlignment.left,false,false,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // Account
            new HotKeys.ColumnParams("panel.positions.Qunatity",70,HotKeys.ColumnAlignment.right,true,true,false,false,false,0,30,HotKeys.ColumnFormat.quantity,true), // Qunatity
            new HotKeys.ColumnParams("panel.positions.Basis",70,HotKeys.ColumnAlignment.right,false,true,false,false,false,0,30,HotKeys.ColumnFormat.none,false), // Basis
            new HotKeys.ColumnParams("panel.positions.ExpDate",70,HotKeys.ColumnAlignment.left,false,false,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // ExpDate
            new HotKeys.ColumnParams("panel.positions.strike",70,HotKeys.ColumnAlignment.left,false,false,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // Strike
            new HotKeys.ColumnParams("panel.positions.pos_number",70,HotKeys.ColumnAlignment.left,false,false,false,false,true,0,30,HotKeys.ColumnFormat.none,true), // Position number
            new HotKeys.ColumnParams("panel.positions.Operation",70,HotKeys.ColumnAlignment.left,false,true,true,false,false,0,30,HotKeys.ColumnFormat.side,true), // Operation
            new HotKeys.ColumnParams("panel.positions.date_time",70,HotKeys.ColumnAlignment.center,false,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Date/Time
            new HotKeys.ColumnParams("panel.positions.cur_price",70,HotKeys.ColumnAlignment.right,false,true,false,false,false,0,30,HotKeys.ColumnFormat.price,false), // Current Price
            new HotKeys.ColumnParams("panel.positions.SL",70,HotKeys.ColumnAlignment.right,false,false,false,false,false,0,30,HotKeys.ColumnFormat.none,false), // Stop Level
            new HotKeys.ColumnParams("panel.positions.TP",70,HotKeys.ColumnAlignment.right,false,false,false,false,false,0,30,HotKeys.ColumnFormat.none,false), // Profit limit
            new HotKeys.ColumnParams("panel.positions.profit_usd",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.profit,true), // Profit (USD)
            new HotKeys.ColumnParams("panel.positions.swaps",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Swaps
            new HotKeys.ColumnParams("panel.positions.exposition_usd",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Exposition
            new HotKeys.ColumnParams("panel.positions.commissions",70,HotKeys.ColumnAlignment.right,true,true,false,false,false,0,30,HotKeys.ColumnFormat.profit,true), // Commission
            new HotKeys.ColumnParams("panel.positions.comments",70,HotKeys.ColumnAlignment.left,false,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Comments
            new HotKeys.ColumnParams("panel.positions.route",70,HotKeys.ColumnAlignment.left,false,false,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // Route
            new HotKeys.ColumnParams("panel.positions.type",70,HotKeys.ColumnAlignment.left,false,true,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // Type
            new HotKeys.ColumnParams("panel.positions.tr",70,HotKeys.ColumnAlignment.right,false,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Updates
            new HotKeys.ColumnParams("panel.positions.Login",70,HotKeys.ColumnAlignment.left,false,false,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // Login
			new HotKeys.ColumnParams("panel.positions.SymbolDescription",70,HotKeys.ColumnAlignment.left,true,false,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // Description
			new HotKeys.ColumnParams("panel.positions.UsedMargin",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Used Margin
			new HotKeys.ColumnParams("panel.positions.PL_ticks",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.profit,false), // PL in ticks
            new HotKeys.ColumnParams("panel.positions.Net_PL",70,HotKeys.ColumnAlignment.right,true,true,false,false,false,0,30,HotKeys.ColumnFormat.profit,true), // Net PL in user currency
            new HotKeys.ColumnParams("panel.positions.GroupId",70,HotKeys.ColumnAlignment.left,false,false,true,false,false,0,30,HotKeys.ColumnFormat.none,true),
            new HotKeys.ColumnParams("panel.positions.UserGroup",70,HotKeys.ColumnAlignment.left,false,false,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // User group
            new HotKeys.ColumnParams("panel.positions.InitReq",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Init Required
            new HotKeys.ColumnParams("panel.positions.MaintReq",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Margin Required
            new HotKeys.ColumnParams("panel.positions.MarginSuplus",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Margin Supplus
            new HotKeys.ColumnParams("panel.positions.PositionValue",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Position Value
            new HotKeys.ColumnParams("panel.positions.profit_usd.InstrumentCurrency",70,HotKeys.ColumnAlignment.right,false,true,false,false,false,0,30,HotKeys.ColumnFormat.none,true),  // profit_usd in Instrument currency
            new HotKeys.ColumnParams("panel.positions.commissions.InstrumentCurrency",70,HotKeys.ColumnAlignment.right,false,true,false,false,true,0,30,HotKeys.ColumnFormat.none,true), // Commission in Instrument currency
            new HotKeys.ColumnParams("panel.positions.Net_PL.InstrumentCurrency",70,HotKeys.ColumnAlignment.right,false,true,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Net PL in Instrument currency
			new HotKeys.ColumnParams("panel.positions.SL_Value",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Stop Loss Value
			new HotKeys.ColumnParams("panel.positions.RealizedPnL",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Realized P&L
			new HotKeys.ColumnParams("panel.positions.RealizedPnL.InstrumentCurrency",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Realized P&L in Instrument currency
            new HotKeys.ColumnParams("panel.positions.Delta",70,HotKeys.ColumnAlignment.right,true,true,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Delta
            new HotKeys.ColumnParams("panel.positions.Gamma",70,HotKeys.ColumnAlignment.right,true,true,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Gamma
            new HotKeys.ColumnParams("panel.positions.Vega",70,HotKeys.ColumnAlignment.right,true,true,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Vega
            new HotKeys.ColumnParams("panel.positions.Theta",70,HotKeys.ColumnAlignment.right,true,true,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Theta
            new HotKeys.ColumnParams("panel.positions.IV",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // IV
            new HotKeys.ColumnParams("panel.positions.Rho",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Rho
			new HotKeys.ColumnParams("panel.positions.ProductType",70,HotKeys.ColumnAlignment.left,false,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // ProductType
            new HotKeys.ColumnParams("panel.positions.AvailableForSell",70,HotKeys.ColumnAlignment.right,false,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // AvailableForSell
            new HotKeys.ColumnParams("panel.positions.Close",70,HotKeys.ColumnAlignment.left,false,true,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Close
            new HotKeys.ColumnParams("panel.positions.CostBase",70,HotKeys.ColumnAlignment.right,true,true,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // CostBase
            new HotKeys.ColumnParams("panel.positions.SpreadId",70,HotKeys.ColumnAlignment.left,false,false,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // SpreadId
            new HotKeys.ColumnParams("panel.positions.ExchangeTrading",70,HotKeys.ColumnAlignment.left,false,true,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // ExchangeTrading
            new HotKeys.ColumnParams("panel.positions.SpreadName",70,HotKeys.ColumnAlignment.left,false,false,true,false,false,0,30,HotKeys.ColumnFormat.none,true), // Cumulative Spread Name
            new HotKeys.ColumnParams("panel.positions.SLLimitPrice",70,HotKeys.ColumnAlignment.right,false,false,false,false,false,0,30,HotKeys.ColumnFormat.none,false), // SLLimitPrice
            new HotKeys.ColumnParams("panel.positions.Target",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true), // Target
            new HotKeys.ColumnParams("panel.positions.Actual",70,HotKeys.ColumnAlignment.right,true,false,false,false,false,0,30,HotKeys.ColumnFormat.none,true) };

        /// <summary>
        /// Order of the columns in the column-chooser menu, by header key; the trailing numbers
        /// name column indexes. Keys not listed get index 1000 and sort after all listed ones.
        /// </summary>
        private static List<string> sortedMenu = new List<string> {
            "panel.positions.Account", // 1
			"panel.positions.UserGroup",
			"panel.positions.Login",
			"panel.positions.route",
            "panel.positions.Symbol", // 0
			"panel.positions.SymbolDescription",
            "panel.positions.type",
			"panel.positions.pos_number", // 6
			"panel.positions.GroupId",
			"panel.positions.Operation", // 7
			"panel.positions.Basis", // 3
			"panel.positions.cur_price", // 9
			"panel.positions.Qunatity", // 2
            "panel.positions.date_time", // 8
			"panel.positions.profit_usd",
            "panel.positions.profit_usd.InstrumentCurrency",

            // PL tick show
            "panel.positions.PL_ticks",

            // user side pnl
		    "panel.positions.Net_PL",
            "panel.positions.Net_PL.InstrumentCurrency",
		    "panel.positions.exposition_usd",
           "panel.positions.PositionValue",
		    "panel.positions.commissions",
            "panel.positions.commissions.InstrumentCurrency",
		    "panel.positions.swaps",
            "panel.positions.ExpDate",
            "panel.positions.strike",
            "panel.positions.SL",
            "panel.positions.SLLimitPrice",
            "panel.positions.TP",
		    "panel.positions.SL_Value"
        };

        public bool NeedSortMenu
        {
            // Always true, so the menu is always reordered by GetMenuIndex.
            get { return true; }
        }

        public int GetMenuIndex(string headerKey)
        {
            // The result is the position in sortedMenu: "panel.positions.Symbol" gives 4.
            if (sortedMenu.Contains(headerKey))
                return sortedMenu.IndexOf(headerKey);
            return 1000;
        }

        public override string ToString()
        {
            if (pos != null)
            {
                // With a position the text is its position number; otherwise it is the default
                // object text.
                return pos.GetPositionNumber();
            }
            return base.ToString();
        }

        public override string FormatTotal(double result, int column)
        {
            // If no cache was stored, the current user's server is used and kept for later calls.
            if (dg == null)
                dg = AppContext2.AppContext.CurrentUser().CurrentServer;

            // Because && binds tighter than ||, the account-count check applies only to column 12;
            // columns 13, 14, 15, 24, 30, 34 and 35 take this branch without it.
            if (dg?.DCache?.GetAccounts()?.GetCount() > 0 && column == 12 || column == 13 || column == 14 || column == 15
                || column == 24 || column == 30 || column == 34 || column == 35)
            {
                // Totals are formatted in the asset named by the currency name; if that asset is
                // unknown, the base formatting is used with the currency name appended.
                string currentAsset = GetCurrencyName();
                Asset ast = dg.DCache.GetAsset(currentAsset);
                if (ast != null)
                {
                    return ast.formatTruncatePrice(result);
                }

                return base.FormatTotal(result, column) + " " + GetCurrencyName();
            }

            return base.FormatTotal(result, column);
        }

        ///remove position listner for memory de-allocation
        public void Dispose()
        {
            // After Dispose the item no longer reacts to position changes, and with pos null every
            // cell takes its no-position branch. A second call does nothing; registered item
            // listeners are kept.
            if (pos != null)
            {
                pos.PrintableChanged -= new System.EventHandler(PositionPrintableChanged);
                pos = null;
            }
        }


        /// <summary>
        /// True when either the server's currency settings or the config cache's settings use a
        /// single currency.
        /// </summary>
        public static bool IsEnabledForUser
        {
            get
            {
                if (AppContext2.AppContext.CurrentUser().CurrentServer.GetCurrencySettings().UseSingleCurrency)
                    return true;
                return ((AppContext2.ConfigCache)(object)AppContext2.AppContext.CurrentUser().CurrentServer.GetCache()).GetCurrencySettings().UseSingleCurrency;
            }
        }

        /// <summary>
        /// Returns the first listed currency of whichever settings use a single currency, checking
        /// the server settings before the config cache; otherwise it returns the default currency
        /// of the server cache.
        /// </summary>
        public static string GetCurrencyName()
        {
            Calendar.CurrencySettings sif = AppContext2.AppContext.CurrentUser().CurrentServer.GetCurrencySettings();
            if (sif.UseSingleCurrency)
                return sif.Currencies[0];
            sif = ((AppContext2.ConfigCache)(object)AppContext2.AppContext.CurrentUser().CurrentServer.GetCache()).GetCurrencySettings();
            if (sif.UseSingleCurrency)
                return sif.Currencies[0];
            return AppContext2.AppContext.CurrentUser().CurrentServer.DCache.DefaultCurrency;
        }
    }
}
