/*
 * Translates between order-event text, order statuses, execution types and numeric order-type ids.
 * Incoming event text is first looked up in LocalizedEvents, which InitializeStatusTexts fills
 * with localized event names keyed to fixed English names. ParseExecutionType then matches the
 * English name to an OrderExecutionType. GetStatusTextKey and the two Label methods only build
 * localization keys or pass them to Localizer.aaqt. GetExecutionType folds each OrderStatus into
 * an execution type, and ParseOrderTypeId and IsLimitOrderType use the same ids that
 * OrderTypeCatalog keys its tables by.
 */
using System;
using System.Collections.Generic;
using bq;
using static LorbeVik.Cache.Orders.OrderExecutionType;
using OrderStatus = LorbeVik.Cache.Orders.OrderStatus;
using OrderExecutionType = LorbeVik.Cache.Orders.OrderExecutionType;

namespace Trading.Orders
{
  public static class OrderStatusMapper
  {
    /// <summary>
    /// Canonical English event names that ParseExecutionType matches against, either as given or
    /// after LocalizedEvents turns a localized name into one of them.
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
    /// Names recognised by ParseOrderTypeId. Stop loss and Stop are separate names with separate
    /// ids, and so are Trailing Stop Loss and Trailing Stop.
    /// </summary>
    public const string MarketOrderName = "Market";
    public const string StopLossOrderName = "Stop loss";
    public const string StopOrderName = "Stop";
    public const string TakeProfitOrderName = "Take profit";
    public const string LimitOrderName = "Limit";
    public const string StopLimitOrderName = "Stop Limit";
    public const string TrailingStopLossOrderName = "Trailing Stop Loss";
    public const string TrailingStopOrderName = "Trailing Stop";
    public const string CareOrderName = "Care";
    /// <summary>
    /// Maps localized event text to the English constants above. It stays empty until
    /// InitializeStatusTexts runs, and after that only exact matches of the localized text are
    /// found.
    /// </summary>
    private static Dictionary<string, string> LocalizedEvents = new Dictionary<string, string>();

    /// <summary>Инициализация справочника событий ордера</summary>
    public static void InitializeStatusTexts()
    {
      // Clearing first lets a repeated call rebuild the table without Add throwing on keys left
      // from an earlier call. Add still throws ArgumentException if two localized texts come out
      // identical.
      LocalizedEvents.Clear();
      LocalizedEvents.Add(Localizer.aaqt("AdditionalProperty.Created"), OrderStatusMapper.CreatedEvent);
      LocalizedEvents.Add(Localizer.aaqt("AdditionalProperty.Modified"), OrderStatusMapper.ModifiedEvent);
      LocalizedEvents.Add(Localizer.aaqt("AdditionalProperty.Restated"), OrderStatusMapper.RestatedEvent);
      LocalizedEvents.Add(Localizer.aaqt("AdditionalProperty.Activated"), OrderStatusMapper.ActivatedEvent);
      LocalizedEvents.Add(Localizer.aaqt("AdditionalProperty.Accepted"), OrderStatusMapper.AcceptedEvent);
      LocalizedEvents.Add(Localizer.aaqt("AdditionalProperty.Partially filled"), OrderStatusMapper.PartiallyFilledEvent);
      LocalizedEvents.Add(Localizer.aaqt("AdditionalProperty.Filled"), OrderStatusMapper.FilledEvent);
      LocalizedEvents.Add(Localizer.aaqt("AdditionalProperty.Cancelled"), OrderStatusMapper.CancelledEvent);
      LocalizedEvents.Add(Localizer.aaqt("AdditionalProperty.Rejected"), OrderStatusMapper.RejectedEvent);
    }

    /// <summary>Получить строку состояния ордера</summary>
    public static string GetStatusTextKey(OrderStatus status)
    {
      // Returns a localization key rather than display text. Statuses not listed, such as the
      // pending ones handled in GetExecutionType, give an empty string. Some keys differ from the
      // event keys: STATUS_CANCELED gives Cancelling, not Cancelled.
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
        case OrderStatus.STATUS_WAITING_CANCELLATION:
          return "AdditionalProperty.Waiting cancellation";
        default:
          return "";
      }
    }

    /// <summary>Получить событие ордера</summary>
    public static LorbeVik.Cache.Orders.OrderExecutionType? ParseExecutionType(
      string strEventType)
    {
      string str;
      // A known localized text is replaced by its English name, and any other input is matched as
      // given. Example: "Filled", if it is not a key, falls through unchanged and yields FILLED. A
      // null argument makes TryGetValue throw ArgumentNullException.
      if (!OrderStatusMapper.LocalizedEvents.TryGetValue(strEventType, out str))
        str = strEventType;

      // Unmatched text gives an empty nullable, unlike GetExecutionType, which returns UNKNOWN.
      return str switch
      {
        OrderStatusMapper.CreatedEvent => new LorbeVik.Cache.Orders.OrderExecutionType?(LorbeVik.Cache.Orders.OrderExecutionType.NEW),
        OrderStatusMapper.ModifiedEvent => new LorbeVik.Cache.Orders.OrderExecutionType?(LorbeVik.Cache.Orders.OrderExecutionType.REPLACED),
        OrderStatusMapper.RestatedEvent => new LorbeVik.Cache.Orders.OrderExecutionType?(LorbeVik.Cache.Orders.OrderExecutionType.RESTATED),
        OrderStatusMapper.ActivatedEvent => new LorbeVik.Cache.Orders.OrderExecutionType?(LorbeVik.Cache.Orders.OrderExecutionType.ACTIVATED),
        OrderStatusMapper.AcceptedEvent => new LorbeVik.Cache.Orders.OrderExecutionType?(LorbeVik.Cache.Orders.OrderExecutionType.ACCEPTED),
        OrderStatusMapper.PartiallyFilledEvent => new LorbeVik.Cache.Orders.OrderExecutionType?(LorbeVik.Cache.Orders.OrderExecutionType.PART_FILLED),
        OrderStatusMapper.FilledEvent => new LorbeVik.Cache.Orders.OrderExecutionType?(LorbeVik.Cache.Orders.OrderExecutionType.FILLED),
        OrderStatusMapper.CancelledEvent => new LorbeVik.Cache.Orders.OrderExecutionType?(LorbeVik.Cache.Orders.OrderExecutionType.CANCELED),
        OrderStatusMapper.RejectedEvent => new LorbeVik.Cache.Orders.OrderExecutionType?(LorbeVik.Cache.Orders.OrderExecutionType.REFUSED),
        _ => new LorbeVik.Cache.Orders.OrderExecutionType?(),
      };
    }

    /// <summary>Получить событие ордера</summary>
    public static LorbeVik.Cache.Orders.OrderExecutionType GetExecutionType(
      OrderStatus orderStatus)
    {
      // Several statuses collapse together, so the mapping cannot be reversed for them. OFF_MARKET
      // and UNPLACED both give NEW, WAITING_CANCELLATION gives PENDING_CANCEL, and WAITING_MARKET
      // gives ACTIVATED.
      switch (orderStatus)
      {
        case OrderStatus.STATUS_NEW:
          return OrderExecutionType.NEW;
        case OrderStatus.STATUS_PENDING_NEW:
          return OrderExecutionType.PENDING_NEW;
        case OrderStatus.STATUS_PENDING_EXECUTION:
          return OrderExecutionType.PENDING_EXECUTION;
        case OrderStatus.STATUS_PENDING_CANCEL:
          return OrderExecutionType.PENDING_CANCEL;
        case OrderStatus.STATUS_PENDING_REPLACE:
          return OrderExecutionType.PENDING_REPLACE;
        case OrderStatus.STATUS_ACCEPTED:
          return OrderExecutionType.ACCEPTED;
        case OrderStatus.STATUS_WAITING_MARKET:
          return OrderExecutionType.ACTIVATED;
        case OrderStatus.STATUS_REPLACED:
          return OrderExecutionType.REPLACED;
        case OrderStatus.STATUS_PARTIALLY_FILLED:
          return OrderExecutionType.PART_FILLED;
        case OrderStatus.STATUS_FILLED:
          return OrderExecutionType.FILLED;
        case OrderStatus.STATUS_CANCELED:
          return OrderExecutionType.CANCELED;
        case OrderStatus.STATUS_REFUSED:
          return OrderExecutionType.REFUSED;
        case OrderStatus.STATUS_OFF_MARKET:
        case OrderStatus.STATUS_UNPLACED:
          return OrderExecutionType.NEW;
        case OrderStatus.STATUS_WAITING_CANCELLATION:
          return OrderExecutionType.PENDING_CANCEL;
        // Any status not listed above, including a value outside the enum, gives UNKNOWN.
        default:
          return OrderExecutionType.UNKNOWN;
      }
    }

    /// <summary>Получить строку события ордера</summary>
    public static string GetExecutionTypeLabel(
      LorbeVik.Cache.Orders.OrderExecutionType? executionType)
    {
      // The key is built from the enum member name, so FILLED gives Order.ExecutionType.FILLED.
      // ToString on a null nullable is an empty string, so null gives the bare prefix
      // Order.ExecutionType. as the key.
      return Localizer.aaqt("Order.ExecutionType." + executionType.ToString());
    }

    /// <summary>Получить строку состояния ордера</summary>
    public static string GetOrderStatusLabel(OrderStatus orderStatus)
    {
      // Uses the same scheme for statuses: STATUS_FILLED becomes Order.OrderStatus.STATUS_FILLED
      // before it goes to Localizer.aaqt.
      return Localizer.aaqt("Order.OrderStatus." + orderStatus.ToString());
    }

    /// <summary>Расшифровка строки типа ордера для orderTypeID</summary>
    public static int ParseOrderTypeId(string orderTypeStr)
    {
      // Each known name maps to a fixed id that OrderTypeCatalog also uses as a key, e.g. Market
      // gives 10031 and Limit gives 10030.
      switch (orderTypeStr)
      {
        case OrderStatusMapper.MarketOrderName:
          return 10031;
        case OrderStatusMapper.LimitOrderName:
          return 10030;
        case OrderStatusMapper.StopOrderName:
          return 10073;
        case OrderStatusMapper.StopLimitOrderName:
          return 10033;
        case OrderStatusMapper.TrailingStopLossOrderName:
          return 10075;
        case OrderStatusMapper.TrailingStopOrderName:
          return 10034;
        case OrderStatusMapper.StopLossOrderName:
          return 10072;
        case OrderStatusMapper.TakeProfitOrderName:
          return 10071;
        case OrderStatusMapper.CareOrderName:
          return 10077;
        default:
          int result;
          // Other text is read in the "type: N" form that OrderTypeCatalog.GetOrderTypeKey
          // produces for unknown ids, so "type: 12345" gives 12345. Text that still fails to parse
          // gives 0, because TryParse sets the out value to 0. A null argument reaches this
          // branch, where Replace throws NullReferenceException.
          int.TryParse(orderTypeStr.Replace("type: ", ""), out result);
          return result;
      }
    }

    /// <summary>Флаг, указывающий является ли тип ордера лимитным</summary>
    public static bool IsLimitOrderType(int orderType)
    {
      // True only for 10030 and 10077, the ids ParseOrderTypeId gives to Limit and Care.
      return orderType == 10030 || orderType == 10077;
    }
  }
}
