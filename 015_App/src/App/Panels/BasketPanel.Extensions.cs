using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Accounts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using QuickTableControls;
using Resources;

namespace App.Panels
{
    /// <summary>
    /// The names the basket panel calls on the session, the terminal utilities, the instrument, the order
    /// checks and its table's styles and columns, over what those classes hold.
    /// </summary>
    internal static class BasketPanelNames
    {
        extension(Utils)
        {
            /// <summary>"Submit all" asks for a confirmation before the basket's orders are placed.</summary>
            public static bool IsBasketConfirmationRequired() => true;

            /// <summary>
            /// The price format of an order's price cell: the instrument's decimals and one tick (its smallest
            /// price step) per step; an offset (offset = true) is a price distance in the same format. Without
            /// an instrument: the default decimals and the step of their last digit. The option's strike,
            /// expiry, underlying price and kind select the option, which is the instrument itself here.
            /// </summary>
            public static void GetPriceFormat(global::Trading.Orders.IInstrument instrument, out int decimals, out decimal step, bool offset,
                double strike, int month, int year, int day, double underlyingPrice, int optionKind, object settings)
            {
                if (instrument == null)
                {
                    decimals = BasketPanelDefaults.Decimals;
                    step = (decimal)Math.Pow(10, -decimals);
                    return;
                }
                decimals = Math.Max(0, Math.Min(28, instrument.getPrecision()));
                double tick = instrument.MinDelta;
                step = tick > 0 && !double.IsNaN(tick) && !double.IsInfinity(tick) ? (decimal)tick : (decimal)Math.Pow(10, -decimals);
            }

            /// <summary>
            /// An option order's chain is requested again (the option contracts of its series), so the strikes
            /// the basket offers for it are current.
            /// </summary>
            public static void UpdateOptionChain(global::Trading.Orders.IInstrument option, double strike, int month, int year, int day,
                double underlyingPrice, int optionKind)
            {
                var cache = (option as global::Trading.Orders.CachedInstrument)?.DataCache?.Instruments as App.DataSource.InstrumentCache;
                cache?.LoadOptionChain(delegate { }, option.ContractID, option);
            }
        }

        extension(global::Trading.Orders.LotLimits)
        {
            /// <summary>The order check's text for a cash quantity the order may not have.</summary>
            public static string GetCashForbiddenText() => global::Charting.Localization2.Translate("general.trading.cashIsForbidden");
        }

        extension(global::Trading.Orders.CachedInstrument)
        {
            /// <summary>A route name as the route cache keys it (trimmed; empty for none).</summary>
            public static string NormalizeRouteName(string routeName) => routeName?.Trim() ?? string.Empty;
        }

        extension(TradeHistory.TradeAllowance)
        {
            /// <summary>
            /// The order types an order of that account may take on the instrument: those the instrument's
            /// trading session allows (empty without an instrument or account). The two switches and the
            /// order entry's kind narrow nothing here.
            /// </summary>
            public static List<int> GetAllowedOrderTypes(Account account, global::Trading.Orders.IInstrument instrument, bool modification,
                bool includeAll, OrderEntry.OrderEntryPanelKind kind)
            {
                if (account == null || instrument == null)
                    return new List<int>();
                return new List<int>(global::Trading.Orders.CachedInstrument.GetAllowedOrderTypes(instrument));
            }
        }

        extension(TradeHistory.AccountFilter filter)
        {
            /// <summary>The time in force of the order being checked (kept with the filter).</summary>
            public void SetTif(int tif)
            {
                BasketPanelDefaults.FilterTifs.Remove(filter);
                BasketPanelDefaults.FilterTifs.Add(filter, tif);
            }
        }

        extension(AppTitles)
        {
            /// <summary>The charge type's text in the basket's charge column: 1 = a percentage, 0 = an amount.</summary>
            public static string ChargeTypeToString(int chargeType)
            {
                return chargeType == 1 ? global::Charting.Localization2.Translate("panel.BasketOrder.chargeType.percent") : global::Charting.Localization2.Translate("panel.BasketOrder.chargeType.amount");
            }
        }

        extension(Bindings2.ComboBoxHelper)
        {
            /// <summary>A price cell's text: the value in the instrument's price format (values above max shown as they are).</summary>
            public static Func<object, string> CreatePriceFormatter(global::Trading.Orders.IInstrument instrument, decimal max)
            {
                return value =>
                {
                    if (value == null)
                        return string.Empty;
                    double price;
                    try { price = Convert.ToDouble(value); }
                    catch { return value.ToString(); }
                    if (instrument == null || (decimal)price > max)
                        return value.ToString();
                    return instrument.formatPrice(price, true);
                };
            }
        }

        extension(global::RouteCaches.IRouteLookup routes)
        {
            /// <summary>
            /// The instruments the connection of these routes holds quote subscriptions for (empty when the
            /// connection has no quote cache).
            /// </summary>
            public InstrumentDescription[] GetSubscribedSymbols()
            {
                var manager = TradeHistory.TradeApplication.Instance?.TradeManager;
                var cache = manager?.DataCaches?.FirstOrDefault(c => c != null && c.RouteCache == routes);
                return cache?.ReturnQuoteCache()?.GetSubscribedInstruments() ?? new InstrumentDescription[0];
            }
        }

        extension(CellStyle style)
        {
            /// <summary>The combo cell takes typed text (not only its items).</summary>
            public bool AllowTyping
            {
                get { return BasketPanelDefaults.Get(style).AllowTyping; }
                set { BasketPanelDefaults.Get(style).AllowTyping = value; }
            }

            /// <summary>The cell's text is compared culture-invariantly.</summary>
            public bool Invariant
            {
                get { return BasketPanelDefaults.Get(style).Invariant; }
                set { BasketPanelDefaults.Get(style).Invariant = value; }
            }

            /// <summary>The editor sizes itself to its content.</summary>
            public bool AutoSize
            {
                get { return BasketPanelDefaults.Get(style).AutoSize; }
                set { BasketPanelDefaults.Get(style).AutoSize = value; }
            }

            /// <summary>The text of the cell's value (a price cell's price format); null: the value as it is.</summary>
            public Func<object, string> ValueFormatter
            {
                get { return BasketPanelDefaults.Get(style).ValueFormatter; }
                set { BasketPanelDefaults.Get(style).ValueFormatter = value; }
            }
        }

        extension(QuickTableColumn column)
        {
            /// <summary>The column's filter, editor or renderer (a ColumnFilter, ColumnList or ColumnRenderer the basket sets).</summary>
            public object Extension
            {
                get { return BasketPanelDefaults.ColumnExtensions.TryGetValue(column, out var list) ? list : null; }
                set
                {
                    BasketPanelDefaults.ColumnExtensions.Remove(column);
                    if (value != null)
                        BasketPanelDefaults.ColumnExtensions.Add(column, value);
                }
            }
        }
    }

    /// <summary>The values the basket panel's names keep beside the styles, columns and filters they belong to.</summary>
    internal static class BasketPanelDefaults
    {
        public const int Decimals = 7;

        public static readonly ConditionalWeakTable<TradeHistory.AccountFilter, object> FilterTifs = new ConditionalWeakTable<TradeHistory.AccountFilter, object>();

        public static readonly ConditionalWeakTable<QuickTableColumn, object> ColumnExtensions = new ConditionalWeakTable<QuickTableColumn, object>();

        private static readonly ConditionalWeakTable<CellStyle, StyleValues> styles = new ConditionalWeakTable<CellStyle, StyleValues>();

        public sealed class StyleValues
        {
            public bool AllowTyping;
            public bool Invariant;
            public bool AutoSize;
            public Func<object, string> ValueFormatter;
        }

        public static StyleValues Get(CellStyle style)
        {
            return styles.GetValue(style, s => new StyleValues());
        }
    }
}
