/*
 * Maps numeric order type codes to localization keys and back. orderTypeKeys maps ten codes to
 * property keys, and the static constructor builds orderTypesByKey as its reverse for
 * GetOrderTypeId. defaultSettingsKeys holds a second key for seven of those codes and is used only
 * by HasOrderTypeLabel. GetOrderTypeName turns a code into display text through GetPropertyKey,
 * and TryParseOrderType goes the other way by comparing text with each key's translation.
 * GetStopDescription labels protective stop-loss and take-profit orders with their position id.
 */
using System.Collections.Generic;
using Charting;

namespace OrderTypes
{
    public static class OrderTypeMapper
    {
        /// <summary>
        /// Static field initializers run before the static constructor, so this table is filled by
        /// the time the reverse map is built from it.
        /// </summary>
        private static Dictionary<int, string> orderTypeKeys = new Dictionary<int, string>
        {
            {10031, PropertyMarket},
            {10030, PropertyLimit},
            {10073, PropertyStop},
            {10033, PropertyStopLimit},
            {10076, PropertyOco},
            {10034, PropertyTrailingStop},
            {10070, PropertyManual},
            {10072, PropertyStopLoss},
            {10071, PropertyTakeProfit},
            {10075, PropertyTrailingStopLoss},
        };

        private static Dictionary<string, int> orderTypesByKey;

        public const string OrderTypeKey = "AdditionalProperty.ordertype";

        public const string PropertyMarket = "property.Market";
        public const string PropertyLimit = "property.Limit";
        public const string PropertyManual = "property.Manual";
        public const string PropertyOco = "property.OCO";
        public const string PropertyStop = "property.Stop";
        public const string PropertyStopLimit = "property.Stop Limit";
        public const string PropertyStopLoss = "property.Stop-loss";
        public const string PropertyTakeProfit = "property.Take-profit";
        public const string PropertyTrailingStopLoss = "property.Tr. Stop loss";
        public const string PropertyTrailingStop = "property.Tr. Stop";

        public const string DefaultMarket = "DefaultSettings.Market";
        public const string DefaultLimit = "DefaultSettings.Limit";
        public const string DefaultManual = "DefaultSettings.Manual";
        public const string DefaultOco = "DefaultSettings.OCO";
        public const string DefaultStop = "DefaultSettings.Stop";
        public const string DefaultStopLimit = "DefaultSettings.Stop Limit";
        public const string DefaultTrailingStop = "DefaultSettings.Tr. stop";

        /// <summary>
        /// Stop-loss, take-profit and trailing stop-loss codes have no entry, so HasOrderTypeLabel
        /// returns false for them.
        /// </summary>
        private static Dictionary<int, string> defaultSettingsKeys = new Dictionary<int, string>
        {
            {10031, DefaultMarket},
            {10030, DefaultLimit},
            {10073, DefaultStop},
            {10033, DefaultStopLimit},
            {10076, DefaultOco},
            {10034, DefaultTrailingStop},
            {10070, DefaultManual},
        };

        static OrderTypeMapper()
        {
            orderTypesByKey = new Dictionary<string, int>();
            foreach (var kvp in orderTypeKeys)
            {
                // Add throws if two codes share a key, which would fail the type initializer; the
                // keys above are all distinct.
                orderTypesByKey.Add(kvp.Value, kvp.Key);
            }
        }

        public static string GetOrderTypeName(MarketDataField orderType, string loc = null)
        {
            return GetOrderTypeName((int)orderType, loc);
        }

        public static string[] GetOrderTypeNames(params int[] types)
        {
            // A call with no arguments passes an empty array, which gives an empty result just as
            // null does.
            if (types == null || types.Length == 0)
            {
                return new string[0];
            }

            string[] names = new string[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                names[i] = GetOrderTypeName(types[i]);
            }

            return names;
        }

        public static int GetOrderTypeId(string orderTypeKey)
        {
            int type = 0;
            // An unknown key leaves type at 0, so 0 means not found; a null key throws
            // ArgumentNullException.
            orderTypesByKey.TryGetValue(orderTypeKey, out type);
            return type;
        }

        public static string GetPropertyKey(int orderType)
        {
            string orderTypeStr = string.Empty;
            
            if (orderTypeKeys.TryGetValue(orderType, out orderTypeStr))
            {
                return orderTypeStr;
            }
            
            // An unmapped code gets a key such as "type: 10077", which
            // OrderStatusMapper.GetOrderTypeCode parses back to the number.
            return "type: " + orderType;
        }

        public static bool TryParseOrderType(string orderTypeName, out int orderType)
        {
            // orderType stays -1 when no entry matches.
            orderType = -1;
            foreach (var kvp in orderTypeKeys)
            {
                // The name matches if it equals the key's translation in the current language or
                // in English; the first matching entry in dictionary order wins.
                if (Localization2.Translate(kvp.Value) == orderTypeName ||
                    Localization2.TranslateIn(kvp.Value, "en") == orderTypeName)
                {
                    orderType = kvp.Key;
                    return true;
                }
            }

            return false;
        }
        public static string GetOrderTypeName(int orderType, string loc = null)
        {
            string id = GetPropertyKey(orderType);
            // A non-empty loc selects that locale; null or empty uses the current language.
            if (!string.IsNullOrEmpty(loc))
            {
                return Localization2.TranslateInLocale(id, loc);
            }

            return Localization2.Translate(id);
        }
        
        public static string GetStopDescription(ProtectiveOrder order)
        {
            if (order == null)
            {
                return string.Empty;
            }
            
            Position2 bracketedOrder = order.StopOrder;
            // && binds tighter than ||, so the last test means that bracketedOrder is not null and
            // is multi-contract; if none of the three tests holds, the result is empty.
            if (order.DataCache.Rules.IsAllowed("FUNCTION_SLTP", order.Account) ||
                order.IsMultiContract || bracketedOrder != null && bracketedOrder.IsMultiContract)
            {
                if (order.IsSLOrder)
                {
                    // A stop-loss order is labelled "Trailing Stop for" when the position's
                    // stop-loss order has type 10034 and "SL for" otherwise, followed by the
                    // position id.
                    if (bracketedOrder.StopLossOrder.OrderType != 10034)
                        return "SL for " + bracketedOrder.PositionId;
                    else
                        return "Trailing Stop for " + bracketedOrder.PositionId;
                }
                else if (order.IsTPOrder)
                {
                    return "TP for " + bracketedOrder.PositionId;
                }
            }
            
            return string.Empty;
        }
        
        public static bool HasOrderTypeLabel(int orderType)
        {
            string id;
            // The code must have a default settings key; the result is then true if that key, or
            // else the code's property key, passes Localization2.IsHiddenLocale.
            if (!defaultSettingsKeys.TryGetValue(orderType, out id))
            {
                return false;
            }

            if (Localization2.IsHiddenLocale(id))
            {
                return true;
            }

            string orderTypeStr;
            if (!orderTypeKeys.TryGetValue(orderType, out orderTypeStr))
            {
                return false;
            }

            return Localization2.IsHiddenLocale(orderTypeStr);
        }
    }
}
