/*
 * Turns imported rows, given as column name to text, into basket order items and applies single
 * cell values to them. CreateItem resolves column names to indices through ColumnLookup against
 * the template item and the allowed columns. It then picks an instrument from the instrument,
 * route and exchange cells and wraps a fresh BasketOrder2 in a new item. TryUpdateItemValue then
 * applies one column at a time through TrySetColumnValue's switch, where blank or "N/A" cells
 * count as accepted with nothing changed. The advanced parameters column holds "name = value"
 * pairs separated by "| ", and it supplies both the order comment and per-order copies of the
 * shared parameter items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Accounts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using Instruments2;
using Resources;
using OrderSide = App.Alerts.OffsetType;

namespace AccountImport
{
    // The order type's parameter items are 018's DynProperty (the global PropertyItem is the chart's subclass,
    // which the order types' settings are not).
    using PropertyItem = Charting.DynProperty;

    internal partial class BasketOrderImporter
    {
        /// <summary>
        /// These three columns together choose the instrument, so changing any one of them makes
        /// the code search the instruments again rather than set a single field.
        /// </summary>
        private const int InstrumentColumn = 2;
        private const int TradingExchangeColumn = 24;
        private const int RouteNameColumn = 28;

        /// <summary>
        /// Only these column indices are imported; any name that resolves to another index is
        /// dropped by CreateItem and by GetColumnIndex.
        /// </summary>
        public List<int> AllowedImportColumns
        {
            get { return allowedImportColumns; }
        }

        public List<string> DefaultHeaders
        {
            get { return defaultHeaders; }
        }

        public string Title
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The template item has no order and serves only as the column map that ColumnLookup
        /// resolves names against.
        /// </summary>
        public BasketOrderImporter()
        {
            allowedImportColumns = new List<int>() { 0, 1, 2, 3, 5, 6, 16, 17, 28, 24, 10, 11, 30, 31, 32, 33, 34, 35, 38, 39 };
            defaultHeaders = new List<string>();
            templateItem = new BasketOrderItem(null, null, null);
        }

        /// <summary>
        /// Only the instrument, route and exchange cells are read here; the caller applies every
        /// other column afterwards through TryUpdateItemValue.
        /// </summary>
        public BasketOrderItem CreateItem(Dictionary<string, string> importParams)
        {
            // A null row yields the shared template item, which has no order, context or session settings.
            // Callers must not edit or submit it.
            if (importParams == null)
                return templateItem;

            Charting.AppContext context = Charting.AppContext.Instance;
            Dictionary<int, string> columnValues = new Dictionary<int, string>();
            // A name that is unknown or not allowed resolves to -1 and is skipped; if two names
            // map to the same index, the one enumerated later overwrites the earlier value.
            foreach (string columnName in importParams.Keys)
            {
                int columnIndex = ColumnLookup.GetColumnIndex(templateItem, columnName, AllowedImportColumns);
                if (columnIndex != -1)
                    columnValues[columnIndex] = importParams[columnName];
            }

            List<IInstrument> instruments = new List<IInstrument>();
            // Without an instrument cell the list stays empty, so the new order gets a null
            // instrument.
            if (columnValues.ContainsKey(InstrumentColumn))
                instruments = ColumnLookup.FindInstruments(columnValues[InstrumentColumn]);

            IInstrument instrument;
            // Route takes precedence over exchange: with route "R" and exchange "E" both given,
            // the first instrument with RouteName "R" is taken and the exchange is ignored; no
            // match gives null.
            if (columnValues.ContainsKey(RouteNameColumn))
                instrument = instruments.FirstOrDefault(item => item.RouteName == columnValues[RouteNameColumn]);
            else if (columnValues.ContainsKey(TradingExchangeColumn))
                instrument = instruments.FirstOrDefault(item => item.TradingExchange == columnValues[TradingExchangeColumn]);
            else
                instrument = instruments.FirstOrDefault();

            return new BasketOrderItem(new BasketOrder2(instrument, context), context, context.GetSettings());
        }

        public ItemUpdateResult TryUpdateItemValue(BasketOrderItem item, int columnIndex, string value)
        {
            // Blank cells and the translated or English "N/A" return success without touching the
            // order, so exported placeholders don't fail a row.
            if (string.IsNullOrEmpty(value)
                || Charting.Localization2.Translate("general.N_A") == value
                || Charting.Localization2.TranslateIn("general.N_A", "en") == value)
                return new ItemUpdateResult(true, string.Empty);

            return new ItemUpdateResult(TrySetColumnValue(item.Order, columnIndex, value), string.Empty);
        }

        /// <summary>
        /// Returns true only when the text parses and is applied; a failed parse falls through to
        /// the final false, and an unknown column returns false directly.
        /// </summary>
        private bool TrySetColumnValue(BasketOrder2 basketOrder, int columnIndex, string value)
        {
            switch (columnIndex)
            {
                case InstrumentColumn:
                    // Each instrument column searches again with the new text plus the order's
                    // other two current attributes. For example, with route "R" already set, an
                    // exchange cell "E" searches the current display name filtered to route R and
                    // exchange E.
                    return ApplyInstrumentMatches(basketOrder, FilterInstruments(value, basketOrder.GetInstrument()?.RouteName, basketOrder.GetInstrument()?.TradingExchange));
                case RouteNameColumn:
                    return ApplyInstrumentMatches(basketOrder, FilterInstruments(basketOrder.GetInstrument()?.DisplayName, value, basketOrder.GetInstrument()?.TradingExchange));
                case TradingExchangeColumn:
                    return ApplyInstrumentMatches(basketOrder, FilterInstruments(basketOrder.GetInstrument()?.DisplayName, basketOrder.GetInstrument()?.RouteName, value));
                case 0:
                    if (ColumnLookup.TryParseBool(value, out bool active))
                    {
                        basketOrder.SetSelected(active);
                        return true;
                    }
                    break;
                case 1:
                    // Success is judged by reading the action back, since a null action means the
                    // text was not recognized.
                    basketOrder.SetAction(value);
                    return basketOrder.GetAction() != null;
                case 3:
                    if (ColumnLookup.TryParseQuantity(value, out int quantity))
                    {
                        basketOrder.SetQuantity(quantity);
                        return true;
                    }
                    break;
                case 5:
                    if (ColumnLookup.TryParseInteger(value, out int displaySize))
                    {
                        basketOrder.SetDisplaySize(displaySize);
                        return true;
                    }
                    break;
                case 6:
                    if (ColumnLookup.TryParseDouble(value, out double limitPrice))
                    {
                        basketOrder.SetPrice(limitPrice);
                        return true;
                    }
                    break;
                case 16:
                    // The hidden flag also resets the discretion mode, overriding whatever mode
                    // column 30, 32, 38 or 39 set earlier, so the last of these cells applied
                    // decides ValueMode.
                    if (ColumnLookup.TryParseBool(value, out bool hidden))
                    {
                        basketOrder.SetHidden(hidden);
                        if (basketOrder.Discretion != null)
                        {
                            if (hidden)
                                basketOrder.Discretion.ValueMode = OrderSide.HiddenOffset;
                            else if (Utils.GetSltpOffsetMode())
                                basketOrder.Discretion.ValueMode = OrderSide.Offset;
                            else
                                basketOrder.Discretion.ValueMode = OrderSide.Price;
                        }
                        return true;
                    }
                    break;
                case 17:
                    if (ColumnLookup.TryParseDouble(value, out double stopPrice))
                    {
                        basketOrder.SetStopPrice(stopPrice);
                        return true;
                    }
                    break;
                case 10:
                    if (ColumnLookup.TryParseDouble(value, out double targetPrice))
                    {
                        basketOrder.SetTargetPrice(targetPrice);
                        // The same price becomes both the current and the initial target.
                        basketOrder.SetInitialTargetPrice(targetPrice);
                        return true;
                    }
                    break;
                case 11:
                    // Item1 is the interval and Item2 an optional start time, which is set only
                    // when present.
                    if (ColumnLookup.TryParseTimeInterval(value, out (int, DateTime?) interval))
                    {
                        basketOrder.SetTimeInterval(interval.Item1);
                        if (interval.Item2.HasValue)
                            basketOrder.SetStartTime(interval.Item2.Value);
                        return true;
                    }
                    break;
                case 34:
                    if (ColumnLookup.TryParseProductType(value, out ProductType productType))
                    {
                        basketOrder.ProductType = productType;
                        return true;
                    }
                    break;
                case 32:
                    // Columns 32 and 39 both write the offset into Discretion.Value, and the mode
                    // follows the hidden flag as it stands at this moment.
                    if (ColumnLookup.TryParseDouble(value, out double offset))
                    {
                        basketOrder.Discretion.Value = offset;
                        basketOrder.Discretion.ValueMode = basketOrder.IsHidden() ? OrderSide.HiddenOffset : OrderSide.Offset;
                        return true;
                    }
                    break;
                case 39:
                    if (ColumnLookup.TryParseDouble(value, out double secondOffset))
                    {
                        basketOrder.Discretion.Value = secondOffset;
                        basketOrder.Discretion.ValueMode = basketOrder.IsHidden() ? OrderSide.HiddenOffset : OrderSide.Offset;
                        return true;
                    }
                    break;
                case 30:
                    // Columns 30 and 38 switch the discretion to price mode; 30 writes Value and
                    // 38 writes SecondaryValue.
                    if (ColumnLookup.TryParseDouble(value, out double discretionPrice))
                    {
                        basketOrder.Discretion.Value = discretionPrice;
                        basketOrder.Discretion.ValueMode = OrderSide.Price;
                        return true;
                    }
                    break;
                case 38:
                    if (ColumnLookup.TryParseDouble(value, out double secondaryPrice))
                    {
                        basketOrder.Discretion.SecondaryValue = secondaryPrice;
                        basketOrder.Discretion.ValueMode = OrderSide.Price;
                        return true;
                    }
                    break;
                case 33:
                    // Columns 33 and 31 share MaxValue, so whichever is applied last sets both the
                    // value and its mode.
                    if (ColumnLookup.TryParseDouble(value, out double maxOffset))
                    {
                        basketOrder.Discretion.MaxValue = maxOffset;
                        basketOrder.Discretion.MaxValueMode = OrderSide.Offset;
                        return true;
                    }
                    break;
                case 31:
                    if (ColumnLookup.TryParseDouble(value, out double maxPrice))
                    {
                        basketOrder.Discretion.MaxValue = maxPrice;
                        basketOrder.Discretion.MaxValueMode = OrderSide.Price;
                        return true;
                    }
                    break;
                case 35:
                    // The comment is the "panel.BasketOrder.Comment" entry of the pair list, or
                    // empty if that entry is absent.
                    basketOrder.SetComment(GetComment(value));
                    if (!string.IsNullOrEmpty(value))
                    {
                        basketOrder.AdvancedParameters = BuildAdvancedParams(value);
                        return true;
                    }
                    break;
                default:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Keeps the current instrument if it is among the matches and otherwise switches to the
        /// first match. When there is no match the instrument becomes null and false is returned.
        /// </summary>
        private static bool ApplyInstrumentMatches(BasketOrder2 basketOrder, List<IInstrument> matches)
        {
            if (!matches.Contains(basketOrder.GetInstrument()))
                basketOrder.SetInstrument(matches.FirstOrDefault());
            return matches.Count > 0;
        }

        /// <summary>
        /// An empty display name gives no candidates; the route and exchange filters apply only
        /// when non-empty, and both can narrow the same list.
        /// </summary>
        private List<IInstrument> FilterInstruments(string displayName, string route, string tradingExchange)
        {
            if (string.IsNullOrEmpty(displayName))
                return new List<IInstrument>();

            List<IInstrument> instruments = ColumnLookup.FindInstruments(displayName);
            if (!string.IsNullOrEmpty(route))
                instruments = instruments.Where(item => item.RouteName == route).ToList();
            if (!string.IsNullOrEmpty(tradingExchange))
                return instruments.Where(item => item.TradingExchange == tradingExchange).ToList();
            return instruments;
        }

        private bool TryGetAdvancedParam(Dictionary<string, string> parsedAdvancedParams, string name, out string value)
        {
            // Names are tried in the current language first and then in English, so files exported
            // in either language match.
            return parsedAdvancedParams.TryGetValue(Charting.Localization2.Translate(name), out value)
                || parsedAdvancedParams.TryGetValue(Charting.Localization2.TranslateIn(name, "en"), out value);
        }

        private string GetComment(string advancedParamsStr)
        {
            Dictionary<string, string> parsedParams = ParseAdvancedParams(advancedParamsStr);
            if (TryGetAdvancedParam(parsedParams, "panel.BasketOrder.Comment", out string comment))
                return comment;
            return string.Empty;
        }

        /// <summary>
        /// Example: "A = 1| B = 2" gives {A: "1", B: "2"}. A pair that does not split into exactly
        /// two parts, such as "C = ", is dropped, and a repeated name keeps its last value.
        /// </summary>
        private Dictionary<string, string> ParseAdvancedParams(string advancedParamsStr)
        {
            Dictionary<string, string> parsedParams = new Dictionary<string, string>();
            foreach (string pair in advancedParamsStr.Split(new string[] { "| " }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(new string[] { " = " }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2)
                    parsedParams[parts[0]] = parts[1];
            }
            return parsedParams;
        }

        private ArrayList BuildAdvancedParams(string advancedParamsStr)
        {
            // The items are copies of the shared parameter set's, so each order keeps its own values.
            // Unparsable values leave an item at its existing value.
            ArrayList items = new ArrayList(OrderParams.Get(10070).Items.OfType<PropertyItem>().Select(item => item.Clone()).ToList());
            Dictionary<string, string> parsedParams = ParseAdvancedParams(advancedParamsStr);
            foreach (PropertyItem item in items.OfType<PropertyItem>())
            {
                if (!TryGetAdvancedParam(parsedParams, item.Name, out string text))
                    continue;

                // Type codes not listed here leave the item unchanged; a long value is stored as a
                // double.
                switch (item.TypeCode)
                {
                    case 5:
                    case 227:
                        if (long.TryParse(text, out long longValue))
                            item.Value = (double)longValue;
                        break;
                    case 185:
                        if (int.TryParse(text, out int intValue))
                            item.Value = intValue;
                        break;
                    case 203:
                        // Text of the form "amount/count", for example "1.5/3", becomes {1.5, 3};
                        // only this branch marks the item as modified.
                        string[] parts = text.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 2 && double.TryParse(parts[0], out double amount) && int.TryParse(parts[1], out int count))
                        {
                            item.Value = new object[] { amount, count };
                            item.IsModified = true;
                        }
                        break;
                }
            }
            return items;
        }

        /// <summary>
        /// Resolves names the same way CreateItem does and returns -1 for any name CreateItem would
        /// skip.
        /// </summary>
        public int GetColumnIndex(string columnName)
        {
            return ColumnLookup.GetColumnIndex(templateItem, columnName, AllowedImportColumns);
        }
    }
}
