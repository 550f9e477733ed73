/*
 * Static helpers that turn text values into trading data: finding a grid column by header, parsing
 * numbers and booleans, looking up accounts and instruments through the terminal's services, and
 * matching operation, order, validity and product types. The label-based parsers compare the input
 * against both the current-language string and the "en" string, so a label in either language is
 * accepted.
 */
using App.Grid;
using AppPaths;
using BrokerModels;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;

namespace TradeParsing
{
    static class ValueParser
    {
        /// <summary>
        /// Resolved from the application context on every access, not cached.
        /// </summary>
        private static TerminalServices Services => ApplicationContext.TerminalContext().Services;

        /// <summary>
        /// Only the allowed columns are checked, in list order, and the first match wins. A column
        /// matches on its displayed header or on the English text of its header key. Missing
        /// columns are skipped, and an empty list or no match returns -1.
        /// </summary>
        public static int FindColumnIndex(GridItem tableItem, string columnHeaderText, List<int> allowedColumns)
        {
            foreach (var columnIndex in allowedColumns) {
                ColumnParams columnParams = tableItem.GetColumnParams(columnIndex);
                if (columnParams == null) {
                    continue;
                }

                if (columnParams.HeaderText == columnHeaderText || TerminalN.GetString(columnParams.HeaderKey, "en") == columnHeaderText) {
                    return columnIndex;
                }
            }

            return -1;
        }

        public static bool TryParseDouble(string doubleStr, out double value)
        {
            // Parse failure is detected by the NaN that Utils.StringToDouble returns, so value is
            // NaN whenever the result is false.
            value = Utils.StringToDouble(doubleStr);

            return !double.IsNaN(value);
        }

        public static bool TryParseBool(string booleanStr, out bool value)
        {
            return bool.TryParse(booleanStr, out value);
        }

        public static Account GetAccount(string accountStr)
        {
            return Services.GetAccountsService().GetAccount(accountStr);
        }

        public static List<Instrument> GetInstruments(string instrumentStr)
        {
            // Name lookup can match several instruments, hence the list.
            return Services.GetInstrumentsService().FindByName(instrumentStr);
        }

        public static bool TryParseOperationType(string operationStr, out int operationType)
        {
            // Assigned first so the out value is defined on every return path.
            operationType = -1;

            // -1 for uknown type of operation
            if (TerminalN.GetString("general.trading.Buy") == operationStr || TerminalN.GetString("general.trading.Buy", "en") == operationStr || operationStr.ToUpper() == "LONG")
            {
                // Reached for the current-language or English Buy label, or for "long" in any
                // casing, such as "Long", through the ToUpper comparison.
                operationType = (int)OperationType.BUY;
                return true;
            }

            if (TerminalN.GetString("general.trading.Sell") == operationStr || TerminalN.GetString("general.trading.Sell", "en") == operationStr || operationStr.ToUpper() == "SHORT")
            {
                operationType = (int)OperationType.SELL;
                return true;
            }

            return false;
        }

        public static bool TryParseOrderType(string orderTypeStr, out int orderType)
        {
            // orderType is initialized inside
            return OrderCodeFormatter.TryParseOrderType(orderTypeStr, out orderType);
        }

        public static bool TryParseValidity(string validityStr, out (int, DateTime?) validity)
        {
            // Both parts are reset first, so after a failed parse the caller still sees either 0
            // and null or whatever had been parsed before the failure.
            validity.Item1 = 0;
            validity.Item2 = null;

            validityStr = validityStr.Trim();
            // Expected form is "<type>" or "<type> <date>"; tokens beyond the second are ignored.
            string[] validityItems = validityStr.Split(' ');
            bool validityTypeParsed = false;
            bool returnValue = true;

            if (validityItems.Length >= 1)
            {
                // Tries the current language (null) and then "en"; passing the tuple field by ref
                // lets the binder write the type straight into the out parameter.
                validityTypeParsed = PlacementInfo.ParseValidityTypeBinders(validityItems[0].Trim(), ref validity.Item1, null) ||
                                            PlacementInfo.ParseValidityTypeBinders(validityItems[0].Trim(), ref validity.Item1, "en");
            }

            if (validityItems.Length > 1)
            {
                var parsed = PlacementInfo.ParseDate(validityItems[1].Trim(), out DateTime parsedDate);
                if (parsed)
                {
                    validity.Item2 = parsedDate;
                }
                // A date token that fails to parse makes the whole result false, even if the type
                // was recognized and Item1 already holds it.
                returnValue = parsed;
            }

            // True only when the type was recognized and any date token also parsed.
            return validityTypeParsed && returnValue;
        }

        public static bool TryParseProductType(string productTypeStr, out ProductType productType)
        {
            foreach (var productItem in Enum.GetValues(typeof(ProductType)))
            {
                // Formatting the boxed enum value gives its member name, so a member X is looked
                // up under the key "ProductType.X"; the first member whose label matches wins.
                string productItemName = string.Format("ProductType.{0}", productItem);

                if (TerminalN.GetString(productItemName) == productTypeStr
                    || TerminalN.GetString(productItemName, "en") == productTypeStr)
                {
                    productType = (ProductType)productItem;
                    return true;
                }
            }

            // On no match, the default enum value is returned along with false.
            productType = default(ProductType);
            return false;
        }
    }
}
