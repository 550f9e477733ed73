/*
 * Turns imported rows of name/value cells into basket order items and applies single cell values
 * to them. CreateItem maps each column name to an index through ImportValueParser.GetColumnIndex
 * and uses only the instrument columns (2, 28, 24) to choose an instrument. It then wraps a new
 * BasketOrder2 in a BasketOrderItem for the current account. Every other column reaches the order
 * only through TryUpdateItemValue, which sends the value to TryApplyValue; that method parses it
 * per column index and sets it on the order, creating the advanced-params holder when needed. The
 * emptyItem built in the constructor is the reference item for every column-name lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace App.BasketImport
{
    internal partial class BasketImportTemplate
    {
        /// <summary>
        /// Each index in this list has a matching case in TryApplyValue, so adding an index here
        /// without a case makes every value for it report failure.
        /// </summary>
        public List<int> AllowedImportColumns => allowedImportColumns;
        public List<string> DefaultHeaders => defaultHeaders;
        public string Title => string.Empty;
        /// <summary>
        /// Builds the column list, an empty header list and an item with no order, context or
        /// account; emptyItem is shared by every lookup and every null-input result.
        /// </summary>
        public BasketImportTemplate()
        {
            // The list is not in numeric order (28 comes before 24), so code must not rely on it
            // being sorted.
            allowedImportColumns = new List<int>
            {
                0,
                1,
                2,
                3,
                5,
                6,
                16,
                17,
                28,
                24,
                10,
                11,
                30,
                31,
                32,
                33,
                34,
                35,
                38,
                39
            };
            defaultHeaders = new List<string>();
            emptyItem = new BasketPanel.BasketOrderItem(null, null, null);
        }
        public BasketPanel.BasketOrderItem CreateItem(Dictionary<string, string> importParams)
        {
            // With no parameters the shared emptyItem instance itself is returned, not a new item,
            // so callers get the same object each time.
            if (importParams == null)
            { 
                return emptyItem; 
            }
            Session.AppContext appContext = Session.AppContext.GetInstance();
            var columnValues = new Dictionary<int, string>();

            // Names that map to -1 are dropped; if two names map to the same index, the one
            // enumerated later overwrites the earlier value.
            foreach (var key in importParams.Keys)
            {
                var columnIndex = ImportValueParser.GetColumnIndex(emptyItem, key, AllowedImportColumns);
                if (columnIndex != -1)
                {
                    columnValues[columnIndex] = importParams[key];
                }
            }

            // Without column 2 the list stays empty, so every branch below yields a null
            // instrument.
            List<Orders2.Instrument2> instruments = new List<Orders2.Instrument2>();
            Orders2.Instrument2 instrument = null;

            if (columnValues.ContainsKey(2))
            {
                instruments = ImportValueParser.FindInstruments(columnValues[2]);
            }

            // Route (28) takes priority over exchange (24), and a given filter that matches
            // nothing yields null rather than falling back to the first match. Example: display
            // name finds two instruments and route "R" matches neither, so the instrument is null.
            if (columnValues.ContainsKey(28))
            {
                instrument = instruments.FirstOrDefault(candidate => candidate.RouteName == columnValues[28]);
            }
            else if (columnValues.ContainsKey(24))
            {
                instrument = instruments.FirstOrDefault(candidate => candidate.TradingExchange == columnValues[24]);
            }
            else
            {
                instrument = instruments.FirstOrDefault();
            }

            var basketOrder = new Orders2.BasketOrder2(instrument, appContext)
            {
                advancedParams = new ISlTpHolder()
            };

            // The holder is kept only when IsEmpty reports it holds something; otherwise
            // advancedParams is null, and the TryApplyValue cases for columns 30–33 and 38–39
            // create a holder on demand.
            if (basketOrder.advancedParams.IsEmpty())
            {
                basketOrder.advancedParams = null;
            }

            // The item is bound to whichever account is current at import time.
            return new BasketPanel.BasketOrderItem(basketOrder, appContext, appContext.GetCurrentAccount());
        }

        public UpdateResult TryUpdateItemValue(BasketPanel.BasketOrderItem item, int columnIndex, string value)
        {
            // Empty cells and the "N/A" text, in the current language or in English, count as
            // success and leave the order unchanged; the message part of the result is always
            // empty.
            if (string.IsNullOrEmpty(value) || Globals.TradeWindowText.En_SystemGetText("general.N_A") == value || Globals.TradeWindowText.En_SystemGetText("general.N_A", "en") == value)
            {
                return new UpdateResult(true, string.Empty);
            }
            return new UpdateResult(TryApplyValue(item.BasketOrder, columnIndex, value), string.Empty);
        }

        /// <summary>
        /// Returns true only when the value parsed and was applied; parse failures break out of the
        /// switch to the final false, and unknown indices return false directly.
        /// </summary>
        private bool TryApplyValue(Orders2.BasketOrder2 basketOrder, int columnIndex, string value)
        {
            switch (columnIndex)
            {
                // Searches with the new display name while keeping the current route and exchange
                // as filters. The current instrument stays if it is still among the results;
                // otherwise the first match replaces it, or null when nothing matched.
                case 2:
                    {
                        var instruments = FindInstruments(value, basketOrder.GetInstrument()?.RouteName, basketOrder.GetInstrument()?.TradingExchange);
                        if (!instruments.Contains(basketOrder.GetInstrument()))
                        {
                            basketOrder.SetInstrument(instruments.FirstOrDefault());
                        }
                        // When no instrument matches, the order has already been set to a null
                        // instrument before false is returned.
                        return instruments.Count > 0;
                    }
                case 28:
                    {
                        // Same scheme as column 2, but the new value replaces the route filter;
                        // with no current instrument the display name is null, so FindInstruments
                        // returns an empty list.
                        var instruments = FindInstruments(basketOrder.GetInstrument()?.DisplayName, value, basketOrder.GetInstrument()?.TradingExchange);
                        if (!instruments.Contains(basketOrder.GetInstrument()))
                        {
                            basketOrder.SetInstrument(instruments.FirstOrDefault());
                        }
                        return instruments.Count > 0;
                    }
                case 24:
                    {
                        // Same scheme again, with the new value as the exchange filter.
                        var instruments = FindInstruments(basketOrder.GetInstrument()?.DisplayName, basketOrder.GetInstrument()?.RouteName, value);
                        if (!instruments.Contains(basketOrder.GetInstrument()))
                        {
                            basketOrder.SetInstrument(instruments.FirstOrDefault());
                        }
                        return instruments.Count > 0;
                    }
                case 0:
                    {
                        var prasedResult = ImportValueParser.TryParseBool(value, out var isBuy);
                        if (prasedResult)
                        { 
                            basketOrder.SetIsBuy(isBuy);
                            return true;
                        }
                        break;
                    }
                case 1:
                    // Success is judged by GetTif being non-null after the set, not by parsing
                    // here.
                    basketOrder.SetTif(value);
                    return basketOrder.GetTif() != null;
                case 3:
                    { 
                        if (ImportValueParser.TryParseStatus(value, out var streategyStatus))
                        {
                            basketOrder.SetStatus(streategyStatus);
                            return true;
                        }
                        break;
                    }
                case 5:
                    { 
                        if (ImportValueParser.TryParseExDestination(value, out var exDestinationIndex))
                        {
                            basketOrder.SetExDestination(exDestinationIndex);
                            return true;
                        }
                        break;
                    }
                case 6:
                    {
                        if (ImportValueParser.TryParseDouble(value, out var newQty))
                        {
                            basketOrder.SetQty(newQty);
                            return true;
                        }
                        break;
                    }
                // Sets the peg flag and, only when a holder exists, its reference price: last when
                // pegged, otherwise ask or bid as decided by Utils.IsSell().
                case 16:
                    {
                        var prasedResult = ImportValueParser.TryParseBool(value, out var peg);
                        if (prasedResult)
                        {
                            basketOrder.SetPeg(peg);
                            if (basketOrder.advancedParams != null)
                            {
                                if (peg)
                                {
                                    basketOrder.advancedParams.ref_price = IOrderEntry.AccountState.q_imag_last;
                                }
                                else if (Utils.IsSell())
                                { 
                                    basketOrder.advancedParams.ref_price = IOrderEntry.AccountState.q_imag_ask;
                                }
                                else
                                {
                                    basketOrder.advancedParams.ref_price = IOrderEntry.AccountState.q_imag_bid;
                                }
                            }

                            return true;
                        }
                        break;
                    }
                case 17:
                    { 
                        if (ImportValueParser.TryParseDouble(value, out var limitPrice))
                        {
                            basketOrder.SetLimitPrice(limitPrice);
                            return true;
                        }
                        break;
                    }
                case 10:
                    { 
                        // One parsed number becomes both the stop price and the trigger price.
                        if (ImportValueParser.TryParseDouble(value, out var stopPrice))
                        {
                            basketOrder.SetStopPrice(stopPrice);
                            basketOrder.SetTriggerPrice(stopPrice);
                            return true;
                        }
                        break;
                    }
                case 11:
                {
                        // Item1 is always applied; the expire date is set only when Item2 has a
                        // value, so an earlier date stays on the order otherwise.
                        var prasedResult = ImportValueParser.TryParseExpires(value, out var expires);
                        if (prasedResult)
                        {
                            basketOrder.SetExpireType(expires.Item1);
                            if (expires.Item2.HasValue)
                            {
                                basketOrder.SetExpireDate((DateTime) expires.Item2);
                            }
                            return true;
                        }
                        break;
                }
                case 34:
                {
                        var prasedResult = ImportValueParser.TryParseAuctionType(value, out var auctionType);
                        if (prasedResult)
                        {
                            basketOrder.AuctionType = auctionType;
                            return true;
                        }
                        break;
                }
                // Columns 32 and 30 both write the down limit price, and 39 and 38 both write the
                // up limit price. 32 and 39 set the reference price to last when pegged and to ask
                // otherwise, while 30 and 38 always use bid.
                case 32:
            {
                if (ImportValueParser.TryParseDouble(value, out var value2))
                {
                    if (basketOrder.advancedParams == null)
                    {
                        basketOrder.advancedParams = new ISlTpHolder();
                    }
                    basketOrder.advancedParams.imbanalce_down_limit_price = value2;
                    basketOrder.advancedParams.ref_price = (basketOrder.IsPeg() ? IOrderEntry.AccountState.q_imag_last : IOrderEntry.AccountState.q_imag_ask);
                    return true;
                }
                break;
            }
                case 39:
            {
                if (ImportValueParser.TryParseDouble(value, out var value2))
                {
                    if (basketOrder.advancedParams == null)
                    {
                        basketOrder.advancedParams = new ISlTpHolder();
                    }
                    basketOrder.advancedParams.imbanalce_up_limit_price = value2;
                    basketOrder.advancedParams.ref_price = (basketOrder.IsPeg() ? IOrderEntry.AccountState.q_imag_last : IOrderEntry.AccountState.q_imag_ask);
                    return true;
                }
                break;
            }
                case 30:
            {
                if (ImportValueParser.TryParseDouble(value, out var value2))
                {
                    if (basketOrder.advancedParams == null)
                    {
                        basketOrder.advancedParams = new ISlTpHolder();
                    }
                    basketOrder.advancedParams.imbanalce_down_limit_price = value2;
                    basketOrder.advancedParams.ref_price = IOrderEntry.AccountState.q_imag_bid;
                    return true;
                }
                break;
            }
                case 38:
            {
                if (ImportValueParser.TryParseDouble(value, out var value2))
                {
                    if (basketOrder.advancedParams == null)
                    {
                        basketOrder.advancedParams = new ISlTpHolder();
                    }
                    basketOrder.advancedParams.imbanalce_up_limit_price = value2;
                    basketOrder.advancedParams.ref_price = IOrderEntry.AccountState.q_imag_bid;
                    return true;
                }
                break;
            }
                // Columns 33 and 31 both write the chase offset; 33 pairs it with the ask as chase
                // reference and 31 with the bid.
                case 33:
            {
                if (ImportValueParser.TryParseDouble(value, out var value2))
                {
                    if (basketOrder.advancedParams == null)
                    {
                        basketOrder.advancedParams = new ISlTpHolder();
                    }
                    basketOrder.advancedParams.chase_offset = value2;
                    basketOrder.advancedParams.chase_ref_price = IOrderEntry.AccountState.q_imag_ask;
                    return true;
                }
                break;
            }
                case 31:
            {
                if (ImportValueParser.TryParseDouble(value, out var value2))
                {
                    if (basketOrder.advancedParams == null)
                    {
                        basketOrder.advancedParams = new ISlTpHolder();
                    }
                    basketOrder.advancedParams.chase_offset = value2;
                    basketOrder.advancedParams.chase_ref_price = IOrderEntry.AccountState.q_imag_bid;
                    return true;
                }
                break;
            }
                case 35:
                {
                    // The parsed list replaces any earlier advanced param items on the order as a
                    // whole.
                    if (!string.IsNullOrEmpty(value))
                    {
                        basketOrder.advancedParamItems = ParseAdvancedParams(value);
                        return true;
                    }
                    break;
                }
                default:
                    return false;
            }
            // Reached after a break, when the value did not parse for its column.
            return false;
        }
        /// <summary>
        /// An empty display name yields an empty list with no search; route and exchange filter
        /// only when non-empty. Example: route "R" and a null exchange apply the route filter
        /// alone.
        /// </summary>
        private List<Orders2.Instrument2> FindInstruments(string displayName, string route, string tradingExchange)
        {
            if (string.IsNullOrEmpty(displayName))
            {
                return new List<Orders2.Instrument2>();
            }

            var instruments = ImportValueParser.FindInstruments(displayName);
            if (!string.IsNullOrEmpty(route))
            {
                instruments = instruments.Where(instrument => instrument.RouteName == route).ToList();
            }
            if (!string.IsNullOrEmpty(tradingExchange))
            {
                return instruments.Where(instrument => instrument.TradingExchange == tradingExchange).ToList();
            }
            return instruments;
        }

        /// <summary>
        /// Starts from the Params list of rule 10070, sets values on the matching OrderParam
        /// entries, and returns that same ArrayList.
        /// </summary>
        private ArrayList ParseAdvancedParams(string advancedParamsStr)
        {
            var defaultItems = Orders2.IInstrumentRule.GetRule(10070).Params;
            Dictionary<string, string> propertiesDictionary = new Dictionary<string, string>();
            // Input has the form "A = 1| B = 2", which gives {A: "1", B: "2"}. A piece that does
            // not split into exactly two parts, such as "A = 1 = 2", is skipped, and a repeated
            // name keeps its last value.
            foreach (var pair in advancedParamsStr.Split(new[] { "| " }, StringSplitOptions.RemoveEmptyEntries))
            {
                var keyValue = pair.Split(new[] { " = " }, StringSplitOptions.RemoveEmptyEntries);
                if (keyValue.Length == 2)
                {
                    propertiesDictionary[keyValue[0]] = keyValue[1];
                }
            }

            // Entries that are not OrderParam are skipped and returned unchanged.
            foreach (var param in defaultItems.OfType<Globals.OrderParam>())
            {
                // A param matches by its name text in the current language or in English, so files
                // written in either language load.
                if (propertiesDictionary.TryGetValue(Globals.TradeWindowText.En_SystemGetText(param.GetNameKey()), out var value)
                    || propertiesDictionary.TryGetValue(Globals.TradeWindowText.En_SystemGetText(param.GetNameKey(), "en"), out value))
                {
                    {
                        switch (param.GetTag())
                        {
                            // Tags 5 and 227 take whole numbers, parsed as Int64 and stored as
                            // double; text that does not parse leaves the param's default.
                            case 5:
                            case 227:
                                {
                                    if (!Int64.TryParse(value, out var longValue))
                                    {
                                        continue;
                                    }
                                    param.SetValue((double)longValue);
                                    continue;
                                }
                            // Tag 185 takes an int; other tags not listed here are left at their
                            // defaults.
                            case 185:
                                {
                                    if (!int.TryParse(value, out var intValue))
                                    {
                                        continue;
                                    }
                                    param.SetValue(intValue);
                                    continue;
                                }
                            case 203:
                            {
                                // Tag 203 takes "number/integer", for example "1.5/3", which gives
                                // {1.5, 3}. Only this tag also sets IsModified, and only when both
                                // parts parse.
                                var values = value.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                                if (values.Length == 2 && double.TryParse(values[0], out var doubleValue) && int.TryParse(values[1], out var intValue))
                                {
                                    param.SetValue((object) new object[]
                                    {
                                        doubleValue,
                                        intValue
                                    });
                                    param.IsModified = true;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            return defaultItems;
        }

        /// <summary>
        /// Uses the same lookup as CreateItem, so callers see the same name-to-index mapping,
        /// including -1 for names that map to no column.
        /// </summary>
        public int GetColumnIndex(string columnName)
        {
            return ImportValueParser.GetColumnIndex(emptyItem, columnName, AllowedImportColumns);
        }
    }
}
