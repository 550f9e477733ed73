/*
 * Keeps one table row of currency exposure. Positions are stored by id under a lock.
 * RecalculateTotals copies them and sums, for this row's currency, the amount, the unrealized
 * profit/loss and the cross-rate converted exposures, then notifies each registered listener.
 * getValue returns the raw or truncated value of a column, and getColumnLabel turns that value
 * into display text, using the asset found for the session name or for the row's currency to set
 * the decimals. A row's id is its currency plus its route, and the route is left out of the label
 * when aggregating by currency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using AccountSelection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using ITableItem2;
using Resources;
using Math = System.Math;
using IPositionInfo = OrderTypes.Position2;

namespace Accounts
{
    public class CurrencyExposure : TableItemBase, ITableItem
    {
        /// <summary>
        /// Holds one entry, so GetHeaderValue accepts only column 0 and throws
        /// IndexOutOfRangeException for any other column.
        /// </summary>
        private readonly string[] headerValues = { "" };

        /// <summary>
        /// Compared without regard to case against the instrument's Exp1/Exp2 legs, but exactly
        /// against the position's BaseCurrency()/CounterCurrency() when the converted sums are
        /// built.
        /// </summary>
        private string fCurrency;
        /// <summary>
        /// Looked up by currency name at construction and null when the session or its data cache
        /// is missing; formatting then falls back to plain numbers followed by the currency.
        /// </summary>
        private com.TalnoNor.Trading.cache.Asset fAsset;
        private double fAmount;
        /// <summary>
        /// Sum of close exposures multiplied by the cross rate; getValue returns it for column 5.
        /// </summary>
        private double fTotalFee_XE_Close;
        /// <summary>
        /// Sum of close exposures without cross-rate conversion; the counter side is scaled by the
        /// slide coefficient.
        /// </summary>
        private double fPL_XE_Close;
        /// <summary>
        /// Becomes null when any counter-currency position has no after-close P/L, and stays null
        /// for the rest of that recalculation.
        /// </summary>
        private double? fPL_Close;
        private ArrayList fListeners;
        /// <summary>
        /// Keyed by PositionId, so adding a position whose id is already present replaces the
        /// earlier entry.
        /// </summary>
        private Hashtable positions;
        private TradeHistory.NumberFormatter fc;
        /// <summary>
        /// Guards compound operations such as iteration and copying; the synchronized Hashtable
        /// only covers single calls.
        /// </summary>
        private object positionLock;
        /// <summary>
        /// Sum of the scaled amounts converted with cross rates.
        /// </summary>
        private double fPL_XE;
        private string fRoute;
        private bool fAggregateByCurrency;
        /// <summary>
        /// Unrealized P/L of positions whose counter leg (Exp2) is this currency.
        /// </summary>
        private double fPL;
        private bool isDirty;
        private bool isHighlighted;
        private static readonly ColumnParams[] columns;

        /// <summary>
        /// Chains to the settings constructor first, so the collections exist before the currency,
        /// asset and route are set.
        /// </summary>
        public CurrencyExposure(string currency, SessionSettings settings, string _Route, bool aggregateByCurrency) : this(settings)
        {
            Init();

            fCurrency = currency;
            fAsset = global::Charting.UserSession.Current?.DCache != null ? global::Charting.UserSession.Current.DCache.FindAssetByName(currency) : null;
            Route = _Route;
            fAggregateByCurrency = aggregateByCurrency;
        }

        /// <summary>
        /// Creates the synchronized collections and an empty route; this constructor alone neither
        /// runs Init nor sets the currency.
        /// </summary>
        public CurrencyExposure(SessionSettings settings) : base(settings)
        {
            fListeners = ArrayList.Synchronized(new ArrayList(10));
            positions = Hashtable.Synchronized(new Hashtable(10));
            positionLock = new object();
            fRoute = "";
        }

        private void Init()
        {
            fc = com.TalnoNor.Trading.util.Utils.FormatProvider;

            fc.SetDecimals(4);
            fc.SetDecimals(4);
        }

        /// <summary>
        /// orderTypes has six entries and columns has seven, so column 6 and any extra column sort
        /// as double through the fallback.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            if (columnIndex < orderTypes.Length) return orderTypes[columnIndex];
            return QuickTableComparingType.double_type;
        }

        private static readonly QuickTableComparingType[] orderTypes;

        /// <summary>
        /// Both arrays are indexed by the same column numbers that getValue and getColumnLabel
        /// switch on.
        /// </summary>
        static CurrencyExposure()
        {
            orderTypes = new[]
                          {
                              QuickTableComparingType.string_type,
                              QuickTableComparingType.double_type,

                              QuickTableComparingType.string_type,
                              QuickTableComparingType.double_type,
                              QuickTableComparingType.double_type,
                              QuickTableComparingType.double_type,
                          };

            columns = new[]
                               {
                                   new ColumnParams("panel.CurrencyExposure.Currency", 100, ColumnAlignment.LEFT, false, true, false, false, false, 0d, 30, ColumnAlignment2.String, true),
                                   new ColumnParams("panel.CurrencyExposure.Amount", 96, ColumnAlignment.RIGHT, false, true, false, false, false, 0d, 30, ColumnAlignment2.String, true),
                                   new ColumnParams("panel.CurrencyExposure.Route", 96, ColumnAlignment.LEFT, false, true, true, false, false, 0d, int.MaxValue, ColumnAlignment2.String, true),
                                   new ColumnParams("panel.CurrencyExposure.ProfitLoss", 96, ColumnAlignment.RIGHT, true, true, false, false, false, 0d, 30, ColumnAlignment2.Color, true),
                                   new ColumnParams("panel.CurrencyExposure.Exposition", 96, ColumnAlignment.RIGHT, true, true, false, false, false, 0d, 30, ColumnAlignment2.String, true),
                                   new ColumnParams("panel.CurrencyExposure.Exp_Close", 96, ColumnAlignment.RIGHT, true, false, false, false, false, 0d, 30, ColumnAlignment2.String, true),
                                   new ColumnParams("panel.CurrencyExposure.Net_PL", 96, ColumnAlignment.RIGHT, false, false, false, false, false, 0d, 30, ColumnAlignment2.Color, true)
                              };
        }

        /// <summary>
        /// For example, currency "EUR" with route "R1" gives "EUR$R1".
        /// </summary>
        public virtual string ItemId
        {
            get { return fCurrency + "$" + fRoute; }
        }

        public virtual string Currency
        {
            get { return fCurrency; }
        }

        public virtual double Amount
        {
            get { return fAmount; }
            set { fAmount = value; }
        }

        /// <summary>
        /// Read without positionLock; relies on the Hashtable being synchronized.
        /// </summary>
        public virtual int PositionCount
        {
            get { return positions.Count; }
        }

        public virtual int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// Does not recalculate totals, so callers must call RecalculateTotals before the displayed
        /// values reflect the new position.
        /// </summary>
        public virtual void addPosition(OrderTypes.Position2 position)
        {
            lock (positionLock)
            {
                positions[position.PositionId] = position;
            }
            UpdateBaseCurrency();
        }

        /// <summary>
        /// Unlike addPosition, this recalculates totals and notifies listeners; true means no
        /// positions remain, so the caller can drop the row.
        /// </summary>
        public virtual bool removePosition(OrderTypes.Position2 position)
        {
            lock (positionLock)
                positions.Remove(position.PositionId);

            UpdateBaseCurrency();
            RecalculateTotals();

            return positions.Count == 0;
        }

        /// <summary>
        /// Currency of the first position's account; it keeps its old value when no position has an
        /// account, including after every position is removed.
        /// </summary>
        string baseCurrency;

        internal string BaseCurrency
        {
            get { return baseCurrency; }
            set { baseCurrency = value; }
        }

        internal bool ShowCrossRates
        {
            get { return PositionRow.HasAdminAccess; }
        }

        /// <summary>
        /// Hashtable order is unspecified, so when positions come from accounts in different
        /// currencies it is not defined which account's currency is kept.
        /// </summary>
        private void UpdateBaseCurrency()
        {
            lock (positionLock)
            {
                foreach (OrderTypes.Position2 pos in positions.Values)
                {
                    if (pos == null)
                        continue;
                    var asset = pos.Account;
                    if (asset == null)
                        continue;
                    BaseCurrency = asset.Currency;
                    break;
                }
            }
        }

        public string Route
        {
            get { return fRoute; }
            set { fRoute = value; }
        }

        public bool AggregateByCurrency
        {
            get { return fAggregateByCurrency; }
            set { fAggregateByCurrency = value; }
        }

        internal bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        public void ClearPositions()
        {
            // Clears without recalculating, so the totals keep their old values until
            // RecalculateTotals runs.
            lock (positionLock)
                positions.Clear();
        }

        /// <summary>
        /// Looks up by the same key addPosition stores, the position id.
        /// </summary>
        public virtual bool ContainsPosition(string orderNumber)
        {
            return positions.ContainsKey(orderNumber);
        }

        /// <summary>
        /// Resets every total, copies the positions under the lock, then computes outside it, so
        /// the lock is not held during cross-rate lookups or listener callbacks.
        /// </summary>
        public void RecalculateTotals()
        {
            fAmount = 0;
            fPL = 0;
            fPL_XE = 0;
            fPL_XE_Close = 0;
            fTotalFee_XE_Close = 0;
            // Starts at zero rather than null, so fPL_Close only becomes null when a position
            // actually lacks an after-close value.
            fPL_Close = 0;

            OrderTypes.Position2[] positionsList;
            lock (positionLock)
            {
                positionsList = new OrderTypes.Position2[positions.Count];
                positions.Values.CopyTo(positionsList, 0);
            }

            foreach (OrderTypes.Position2 pos in positionsList)
            {
                if (!IsPositionIncluded(pos))
                    continue;

                IPositionInfo info = pos;
                var order = info.Instrument;

                // For an instrument with Exp1 EUR and Exp2 USD, a EUR row takes the base amount, a
                // USD row takes the counter amount, and any other row adds 0.
                double posAmount = 0;
                if (order.Exp1.ToUpper() == fCurrency.ToUpper())
                    posAmount = (double)PositionMath.GetBaseAmount(pos);
                else if (order.Exp2.ToUpper() == fCurrency.ToUpper())
                    posAmount = (double)PositionMath.GetCounterAmount(pos);

                double slideCoefficient = OrderTypes.Position2.GetSlideCoefficient(order);
                // For example, a counter amount of 1000 with slide coefficient 1 and face value
                // multiplier 10 adds 10000 to fAmount.
                posAmount *= slideCoefficient * order.FaceValueMultiplier;
                fAmount += posAmount;

                // P/L is summed only on the counter leg; a position without a price adds 0.
                if (order.Exp2.ToUpper() == fCurrency.ToUpper())
                {
                    fPL += pos.HasPrice ? pos.UnrealizedPL(PositionRow.HasAdminAccess) : 0d;

                    double? plAfterClose = pos.UnrealizedPLAfterClose(PositionRow.HasAdminAccess);
                    // Once fPL_Close is null, HasValue fails for every later position, so it stays
                    // null.
                    if (plAfterClose.HasValue && fPL_Close.HasValue)
                        fPL_Close = fPL_Close.Value + plAfterClose.Value;
                    else
                        fPL_Close = null;
                }

                // The session name is passed as the target currency of both conversions.
                string currency = PositionRow.GetSessionName();
                // A null account gives a null cache through the null-conditional.
                var dataCache = ((DataCacheBusinessObject)info.Account)?.FDataCache;

                // A missing account or data cache gives a rate of 1, which leaves amounts unconverted.
                double coefToCurrency = dataCache?.CrossRates.GetCrossPriceForPositionType(
                        order, currency, info.GetSide(), info.Account) ?? 1.0;

                // Converts from the instrument's base leg (Exp1), used for base-currency rows,
                // while coefToCurrency is used for counter-currency rows.
                double coefToPositionCurrency = dataCache?.CrossRates.GetCrossPrice(
                    order.Exp1, currency, info.GetSide(), order.CrossRateForPositionsType,
                    info.Account, order.CrossRateKey) ?? 1.0;

                // A non-positive rate is treated as 1, which leaves the amount unconverted, as a
                // missing cache does.
                if (coefToCurrency <= 0)
                {
                    coefToCurrency = 1;
                }

                if (coefToPositionCurrency <= 0)
                {
                    coefToPositionCurrency = 1;
                }

                // Positions matching neither side add nothing to the converted sums. Each explicit
                // double-to-decimal cast throws OverflowException if the product is NaN, infinite
                // or outside decimal's range.
                if (fCurrency == pos.BaseCurrency())
                {
                    fPL_XE += (double)(decimal)(posAmount * coefToPositionCurrency);
                    fPL_XE_Close += pos.GetBaseCloseExposure();
                    fTotalFee_XE_Close += (double)(decimal)(pos.GetBaseCloseExposure() * coefToPositionCurrency);
                }
                else if (fCurrency == pos.CounterCurrency())
                {
                    fPL_XE += (double)(decimal)(posAmount * coefToCurrency);
                    fPL_XE_Close += pos.GetCounterCloseExposure() * slideCoefficient;
                    fTotalFee_XE_Close += (double)(decimal)(pos.GetCounterCloseExposure() * slideCoefficient * coefToCurrency);
                }
            }
            // Listeners are called on the thread that ran the recalculation.
            fireUpdate();
        }

        public bool IsPositionIncluded(OrderTypes.Position2 pos)
        {
            return true;
        }

        /// <summary>
        /// Iterates a copy, so a listener can add or remove listeners during its callback without
        /// breaking the loop.
        /// </summary>
        public virtual void fireUpdate()
        {
            foreach (object o in fListeners.ToArray())
            {
                ((IItemListener)o).updateItem(this);
            }
        }

        /// <summary>
        /// Duplicates are ignored, so a listener is notified once per update.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!fListeners.Contains(listener))
                fListeners.Add(listener);
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (fListeners.Contains(listener))
                fListeners.Remove(listener);
        }

        /// <summary>
        /// o receives the raw value from getValue and the return value is its display text; columns
        /// past the fixed ones come from the extra dictionaries.
        /// </summary>
        public virtual string getColumnLabel(int column, out object o)
        {
            if (column >= columns.Length && ExtraLabels.ContainsKey(column))
            {
                o = ExtraValues[column];
                return ExtraLabels[column];
            }

            o = getValue(column);

            switch (column)
            {
                case 0:
                    // For example, "EUR (R1)" when not aggregating and the route is set, otherwise
                    // just "EUR".
                    return fCurrency + (AggregateByCurrency || string.IsNullOrEmpty(fRoute) ? "" : " (" + fRoute + ")");
                case 1:
                    // Math.Round on decimal rounds half to even, so with Point 2 an amount of
                    // 0.125 shows as 0.12; N adds group separators by current culture.
                    return fAsset == null ? Amount.ToString() : Math.Round((decimal)Amount, fAsset.Point).ToString("N" + fAsset.Point);
                case 2:
                    // o is null when aggregating by currency, and the localized text is shown
                    // instead.
                    if (o != null)
                        return o.ToString();
                    return Charting.Localization2.Translate("panel.exposition.route.fewRoutes");
                case 3:
                    // Uses the session currency's asset when it can be found, else the row's own;
                    // with neither, plain number formatting is used.
                    return FormatMoney(fPL);
                case 4:
                    return FormatMoney(fPL_XE);
                case 5:
                    return fAsset == null ? fc.FormatNumber(fPL_XE_Close) + " " + fCurrency : fAsset.formatTruncatePrice(fPL_XE_Close);
                case 6:
                    // While fPL_Close is null a localized calculating text is shown instead of a
                    // number.
                    return fPL_Close.HasValue ? TableItemBase.FormatValue(fPL_Close.Value) + " " + PositionRow.GetSessionName() : Charting.Localization2.Translate("general.Calculating");
            }

            return "";
        }

        /// <summary>
        /// Supplies the sortable values; columns 3 and 4 are truncated to the session or row asset,
        /// and column 6 gives 0 while fPL_Close is null.
        /// </summary>
        public virtual object getValue(int column)
        {
            if (column >= columns.Length && ExtraValues.ContainsKey(column))
            {
                return ExtraValues[column];
            }

            switch (column)
            {
                case 0:
                    return fCurrency;
                case 1:
                    return Amount;
                case 2:
                    // Null while aggregating, which makes getColumnLabel show the text used for
                    // several routes.
                    return fAggregateByCurrency ? null : fRoute;
                case 3:
                    return TruncateMoney(fPL);
                case 4:
                    return TruncateMoney(fPL_XE);
                case 5:
                    return fAsset != null ? fAsset.TruncatePrice(fTotalFee_XE_Close) : fTotalFee_XE_Close;
                case 6:
                    return fPL_Close ?? 0d;
            }

            return 0d;
        }

        protected virtual string GetHeaderValue(int column)
        {
            return headerValues[column];
        }

        protected virtual string GetHeaderColumnLabel(int column)
        {
            return Charting.Localization2.Translate(GetHeaderValue(column));
        }

        public bool IsHighlighted
        {
            get { return isHighlighted; }
            set { isHighlighted = value; }
        }

        /// <inheritdoc />
        public ColumnParams GetColumnParams(int i)
        {
            // Indexes past the seven columns give null; otherwise the shared static instance is
            // returned, so its Hidden flag is set for every row.
            if (columns.Length <= i) return null;
            var column = columns[i];
            // Hiding Functions column if user doesnt have the FUNCTION_POSITIONSADMIN role
            if (i == 2)
            {
                column.Hidden = !global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_POSITIONSADMIN", (Account)null);
            }
            return column;
        }

        /// <summary>
        /// GetAsset runs on every call, so a change in the session name takes effect at the next
        /// format.
        /// </summary>
        private string FormatMoney(double value)
        {
            var asset = GetAsset() ?? fAsset;
            return asset == null ? fc.FormatNumber(value) + " " + fCurrency : asset.formatTruncatePrice(value);
        }

        /// <summary>
        /// Returns whatever TruncatePrice gives when an asset is found, else the double unchanged.
        /// </summary>
        private object TruncateMoney(double value)
        {
            var asset = GetAsset() ?? fAsset;
            return asset != null ? asset.TruncatePrice(value) : value;
        }

        /// <summary>
        /// Null when there is no current session, no data cache or no asset named after the
        /// session.
        /// </summary>
        private com.TalnoNor.Trading.cache.Asset GetAsset()
        {
            return global::Charting.UserSession.Current?.DCache?.FindAssetByName(PositionRow.GetSessionName());
        }

        /// <summary>
        /// Totals of columns 3 to 5 use only the session asset, not fAsset; without it the base
        /// formatting gets this row's currency appended.
        /// </summary>
        public override string FormatTotal(double result, int column)
        {
            if (column == 3 || column == 4 || column == 5)
            {
                var asset = GetAsset();
                if (asset != null)
                    return asset.formatTruncatePrice(result);
                return base.FormatTotal(result, column) + " " + fCurrency;
            }
            return base.FormatTotal(result, column);
        }
    }
}
