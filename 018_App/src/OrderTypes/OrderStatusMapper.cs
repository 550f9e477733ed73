/*
 * Converts between order statuses, execution-type events, localized event text and order type
 * labels. LoadAdditionalPropertyLabels fills localizedEventNames, which maps each translated event
 * label back to its English event name. ParseExecutionType reads that map first, so both
 * translated and English event names resolve to an OrderExecutionType. Until the labels are loaded
 * for the current language, only English names are recognized. The other methods are standalone
 * switches or translation lookups: status to property key, status to execution type, execution
 * type or status to display text, and label to order type code.
 */
using System;
using System.Collections.Generic;
using Charting;
using LorbeVik.Cache.Orders;

namespace OrderTypes
{
    public static partial class OrderStatusMapper
    {
        /// <summary>
        /// These English event names are the values ParseExecutionType switches on, so each must
        /// stay distinct.
        /// </summary>
        private const string CreatedEvent = "Created";
        private const string ModifiedEvent = "Modified";
        private const string RestatedEvent = "Restated";
        private const string ActivatedEvent = "Activated";
        private const string AcceptedEvent = "Accepted";
        private const string PartiallyFilledEvent = "Partially filled";
        private const string FilledEvent = "Filled";
        private const string CancelledEvent = "Cancelled";
        private const string RejectedEvent = "Rejected";
        /// <summary>
        /// The public labels are the exact strings GetOrderTypeCode recognizes.
        /// </summary>
        public const string MarketLabel = "Market";
        public const string StopLossLabel = "Stop loss";
        public const string StopLabel = "Stop";
        public const string TakeProfitLabel = "Take profit";
        public const string LimitLabel = "Limit";
        public const string StopLimitLabel = "Stop Limit";
        public const string TrailingStopLossLabel = "Trailing Stop Loss";
        public const string TrailingStopLabel = "Trailing Stop";

        /// <summary>
        /// Keys are translated event labels and values are the English event constants; the map is
        /// empty until LoadAdditionalPropertyLabels runs.
        /// </summary>
        private static Dictionary<string, string> localizedEventNames = new Dictionary<string, string>();

        /// <summary>
        /// Must run again after the language changes, since the keys are translated text. Two
        /// events that translate to the same text make Add throw ArgumentException.
        /// </summary>
        /// <summary>Whether the order type is a limit type: Limit (10030) or Care (10077).</summary>
        public static bool IsLimitOrderType(int orderType)
        {
            return orderType == 10030 || orderType == 10077;
        }

        public static void LoadAdditionalPropertyLabels()
        {
            // Clearing first lets the method run again without Add throwing on keys that are
            // already present.
            localizedEventNames.Clear();
            localizedEventNames.Add(Localization2.Translate("AdditionalProperty.Created"), CreatedEvent);
            localizedEventNames.Add(Localization2.Translate("AdditionalProperty.Modified"), ModifiedEvent);
            localizedEventNames.Add(Localization2.Translate("AdditionalProperty.Restated"), RestatedEvent);
            localizedEventNames.Add(Localization2.Translate("AdditionalProperty.Activated"), ActivatedEvent);
            localizedEventNames.Add(Localization2.Translate("AdditionalProperty.Accepted"), AcceptedEvent);
            localizedEventNames.Add(Localization2.Translate("AdditionalProperty.Partially filled"), PartiallyFilledEvent);
            localizedEventNames.Add(Localization2.Translate("AdditionalProperty.Filled"), FilledEvent);
            localizedEventNames.Add(Localization2.Translate("AdditionalProperty.Cancelled"), CancelledEvent);
            localizedEventNames.Add(Localization2.Translate("AdditionalProperty.Rejected"), RejectedEvent);
        }

        public static string GetStatusPropertyKey(OrderStatus status)
        {
            // Statuses that are not listed, such as STATUS_UNKNOWN and the pending statuses, give
            // an empty key.
            switch (status)
            {
                case OrderStatus.STATUS_CANCELED:
                    return "AdditionalProperty.Cancelling";
                case OrderStatus.STATUS_NEW:
                    return "AdditionalProperty.Creating";
                case OrderStatus.STATUS_FILLED:
                    return "AdditionalProperty.Executing";
                case OrderStatus.STATUS_PARTIALLY_FILLED:
                    return "AdditionalProperty.Partially filled";
                case OrderStatus.STATUS_REPLACED:
                    return "AdditionalProperty.Modifying";
                case OrderStatus.STATUS_REFUSED:
                    return "AdditionalProperty.Rejected";
                case OrderStatus.STATUS_ACCEPTED:
                    return "AdditionalProperty.Accepted";
                case OrderStatus.STATUS_WAITING_MARKET:
                    return "AdditionalProperty.Waiting market";
                case OrderStatus.STATUS_OFF_MARKET:
                    return "AdditionalProperty.Off market";
                case OrderStatus.STATUS_UNPLACED:
                    return "AdditionalProperty.Unplaced";
                default:
                    return "";
            }
        }

        #region Order event - execution type projection

        public static OrderExecutionType? ParseExecutionType(string strEventType)
        {
            string strKey;
            // A translated label becomes its English event name; any other text is matched as
            // given. So "Filled" and its translation both give FILLED, and unknown text gives
            // null. A null argument makes TryGetValue throw ArgumentNullException.
            if (!localizedEventNames.TryGetValue(strEventType, out strKey))
            {
                strKey = strEventType;
            }

            switch (strKey)
            {
                case CreatedEvent:
                    return OrderExecutionType.NEW;
                case ModifiedEvent:
                    return OrderExecutionType.REPLACED;
                case RestatedEvent:
                    return OrderExecutionType.RESTATED;
                case ActivatedEvent:
                    return OrderExecutionType.ACTIVATED;
                case AcceptedEvent:
                    return OrderExecutionType.ACCEPTED;
                case PartiallyFilledEvent:
                    return OrderExecutionType.PART_FILLED;
                case FilledEvent:
                    return OrderExecutionType.FILLED;
                case CancelledEvent:
                    return OrderExecutionType.CANCELED;
                case RejectedEvent:
                    return OrderExecutionType.REFUSED;
                default:
                    return null;
            }
        }
        
        public static OrderExecutionType MapStatusToExecutionType(OrderStatus orderStatus)
        {
            // OFF_MARKET and UNPLACED both become NEW and WAITING_MARKET becomes ACTIVATED, so
            // those distinctions are lost; any status not listed maps to UNKNOWN.
            switch(orderStatus)
            {
                case OrderStatus.STATUS_UNKNOWN:
                    return OrderExecutionType.UNKNOWN;

                case OrderStatus.STATUS_PENDING_NEW:
                    return OrderExecutionType.PENDING_NEW;
                case OrderStatus.STATUS_PENDING_EXECUTION:
                    return OrderExecutionType.PENDING_EXECUTION;
                case OrderStatus.STATUS_PENDING_CANCEL:
                    return OrderExecutionType.PENDING_CANCEL;
                case OrderStatus.STATUS_PENDING_REPLACE:
                    return OrderExecutionType.PENDING_REPLACE;

                case OrderStatus.STATUS_NEW:
                    return OrderExecutionType.NEW;
                case OrderStatus.STATUS_ACCEPTED:
                    return OrderExecutionType.ACCEPTED;
                case OrderStatus.STATUS_REPLACED:
                    return OrderExecutionType.REPLACED;

                case OrderStatus.STATUS_PARTIALLY_FILLED:
                    return OrderExecutionType.PART_FILLED;
                case OrderStatus.STATUS_FILLED:
                    return OrderExecutionType.FILLED;

                case OrderStatus.STATUS_OFF_MARKET:
                case OrderStatus.STATUS_UNPLACED:
                    return OrderExecutionType.NEW;

                case OrderStatus.STATUS_CANCELED:
                    return OrderExecutionType.CANCELED;
                case OrderStatus.STATUS_REFUSED:
                    return OrderExecutionType.REFUSED;

                case OrderStatus.STATUS_WAITING_MARKET:
                    return OrderExecutionType.ACTIVATED;
                default:
                    return OrderExecutionType.UNKNOWN;
            }
        }

        #endregion Order event - execution type projection

        public static string GetExecutionTypeText(OrderExecutionType? executionType)
        {
            // The key is built from the enum name, so FILLED gives "Order.ExecutionType.FILLED"; a
            // null value adds nothing and gives "Order.ExecutionType.".
            return Localization2.Translate("Order.ExecutionType." + executionType);
        }

        public static string GetOrderStatusText(OrderStatus orderStatus)
        {
            // The key uses the status name, so STATUS_NEW gives "Order.OrderStatus.STATUS_NEW".
            return Localization2.Translate($"Order.OrderStatus.{orderStatus}");
        }
        
        public static int GetOrderTypeCode(string orderTypeStr)
        {
            // Matching is exact and case-sensitive against the label constants above.
            switch (orderTypeStr)
            {
                case MarketLabel:
                    return 10031;
                case LimitLabel:
                    return 10030;
                case StopLabel:
                    return 10073;
                case StopLimitLabel:
                    return 10033;
                case TrailingStopLossLabel:
                    return 10075;
                case TrailingStopLabel:
                    return 10034;
                case StopLossLabel:
                    return 10072;
                case TakeProfitLabel:
                    return 10071;
                default:
                    int nType;
                    // Any other text is read as a "type: <code>" string, the form
                    // OrderTypeMapper.GetPropertyKey returns for unmapped codes, so "type: 10077"
                    // gives 10077. Text that is not a number after the prefix is removed gives 0,
                    // because TryParse sets its output to 0 on failure. A null argument throws
                    // when Replace is called.
                    int.TryParse(orderTypeStr.Replace("type: ", ""), out nType);
                    return nType;
            }
        }
    }
}
