/*
 * Holds the fixed tables that link numeric order-type ids to localization keys. TypeKeys has
 * eleven ids, TypeIdsByKey is its reverse, and DefaultKeys covers seven ids. The static
 * constructor fills all three before first use. The lookup methods then turn ids into keys or text
 * and back, returning 0, -1, false or a "type: N" key when an id or key is unknown.
 * BuildStopTakeProfitText builds a label for a protective order from the position bound to it.
 */
using System.Collections.Generic;
using bq;
using com.TalnoNor.Trading.util;
namespace Trading.Orders
{
  public static class OrderTypeCatalog
  {
    /// <summary>
    /// TypeKeys uses the property.* keys below and DefaultKeys uses the DefaultSettings.* keys.
    /// </summary>
    public const string OrderTypeProperty = "AdditionalProperty.ordertype";
    public const string MarketTypeKey = "property.Market";
    public const string LimitTypeKey = "property.Limit";
    public const string ManualTypeKey = "property.Manual";
    public const string OcoTypeKey = "property.OCO";
    public const string StopTypeKey = "property.Stop";
    public const string StopLimitTypeKey = "property.Stop Limit";
    public const string StopLossTypeKey = "property.Stop-loss";
    public const string TakeProfitTypeKey = "property.Take-profit";
    public const string TrailingStopLossTypeKey = "property.Tr. Stop loss";
    public const string TrailingStopTypeKey = "property.Tr. Stop";
    public const string CareLimitTypeKey = "property.CareLimit";
    public const string MarketDefaultKey = "DefaultSettings.Market";
    public const string LimitDefaultKey = "DefaultSettings.Limit";
    public const string ManualDefaultKey = "DefaultSettings.Manual";
    public const string OcoDefaultKey = "DefaultSettings.OCO";
    public const string StopDefaultKey = "DefaultSettings.Stop";
    public const string StopLimitDefaultKey = "DefaultSettings.Stop Limit";
    public const string TrailingStopDefaultKey = "DefaultSettings.Tr. stop";
    /// <summary>
    /// All three are filled in the static constructor and are only read after that.
    /// </summary>
    private static Dictionary<int, string> TypeKeys;
    private static Dictionary<int, string> DefaultKeys;
    private static Dictionary<string, int> TypeIdsByKey;

    /// <summary>Получить фразу локализации типа ордера (локализованное значение)</summary>
    public static string GetOrderTypeText(InstrumentEventCode orderType, string loc = null)
    {
      // The enum's int value is used as the order-type id.
      return OrderTypeCatalog.GetOrderTypeText((int) orderType, loc);
    }

    /// <summary>
    /// Получить массив фраз локализации по массиву идентификаторов типа ордера
    /// </summary>
    public static string[] GetOrderTypeTexts(params int[] types)
    {
      // A null array gives an empty array, and each id is resolved without a locale.
      if (types != null)
      {
        string[] strArray = new string[types.Length];
        for (int index = 0; index < types.Length; ++index)
          strArray[index] = OrderTypeCatalog.GetOrderTypeText(types[index], null);
        return strArray;
      }
      return new string[0];
    }

    /// <summary>Получить OrderType.ID по фразе локализации</summary>
    public static int GetOrderTypeId(string orderTypeKey)
    {
      int num = 0;
      // An unknown key leaves num at 0, so "property.Stop" gives 10073 and an unlisted key gives
      // 0. A null key throws ArgumentNullException.
      OrderTypeCatalog.TypeIdsByKey.TryGetValue(orderTypeKey, out num);
      return num;
    }

    /// <summary>Получить фразу локализации типа ордера (англ)</summary>
    public static string GetOrderTypeKey(int orderType)
    {
      string empty = string.Empty;
      // An unknown id produces "type: " + id, so 12345 gives "type: 12345", which
      // OrderStatusMapper.ParseOrderTypeId parses back to 12345.
      return !OrderTypeCatalog.TypeKeys.TryGetValue(orderType, out empty) ? "type: " + orderType.ToString() : empty;
    }

    /// <summary>
    /// Найти тип ордера по его названию (локализованному или англ)
    /// </summary>
    public static bool TryFindOrderType(string orderTypeName, out int orderType)
    {
      orderType = -1;
      // Compares the name with both Localizer.aaqt and Localizer.aaqv(..., "en") of each key and
      // returns the first match. Dictionary enumeration order is unspecified, so that order
      // decides which match comes first. With no match, orderType stays -1 and the result is
      // false.
      foreach (KeyValuePair<int, string> keyValuePair in OrderTypeCatalog.TypeKeys)
      {
        if (Localizer.aaqt(keyValuePair.Value) == orderTypeName || Localizer.aaqv(keyValuePair.Value, "en") == orderTypeName)
        {
          orderType = keyValuePair.Key;
          return true;
        }
      }
      return false;
    }

    public static string GetOrderTypeText(int orderType, string loc = null)
    {
      string key = OrderTypeCatalog.GetOrderTypeKey(orderType);
      // A non-empty loc is passed on to Localizer.aaqt, and a null or empty one uses the
      // one-argument overload.
      return !string.IsNullOrEmpty(loc) ? Localizer.aaqt(key, loc) : Localizer.aaqt(key);
    }

    /// <summary>Получить текст фиксации прибыли/ограничения убытка</summary>
    public static string BuildStopTakeProfitText(ProtectiveOrder order)
    {
      // A null order, or one with no bound position, gives an empty string.
      if (order == null)
        return string.Empty;
      OpenPosition position = order.BoundStopOrder;
      if (position == null)
        return string.Empty;
      // Text is produced only when the FUNCTION_SLTP rule is allowed for order.baxr, or when
      // either bayc flag is set.
      if (order.baxp.axlk.IsAllowed("FUNCTION_SLTP", order.baxr) || order.bayc || position != null && position.bayc)
      {
        // IsSLOrder is checked first, so it takes precedence over IsTPOrder. The SL text uses
        // property.TrStFor when the position's StopLoss has type 10034, the Trailing Stop id. Both
        // formats take position.baxq as {0}.
        if (order.IsSLOrder)
        {
          return string.Format(Localizer.aaqt(position.StopLoss != null && position.StopLoss.OrderType == 10034 ? "property.TrStFor" : "property.SlFor"), position.baxq);
        }
        if (order.IsTPOrder)
          return string.Format(Localizer.aaqt("property.TpFor"), position.baxq);
      }
      return string.Empty;
    }

    public static bool HasLocalizedText(int orderType)
    {
      string str;
      // Only ids in DefaultKeys can return true, so 10072 gives false even though it has a type
      // key.
      if (!OrderTypeCatalog.DefaultKeys.TryGetValue(orderType, out str))
        return false;
      // When aaqy returns true for the default key, the type key is not checked.
      if (Localizer.aaqy(str))
        return true;
      string empty = string.Empty;
      return OrderTypeCatalog.TypeKeys.TryGetValue(orderType, out empty) && Localizer.aaqy(empty);
    }

    static OrderTypeCatalog()
    {
      OrderTypeCatalog.TypeKeys = new Dictionary<int, string>()
      {
        {
          10031,
          MarketTypeKey
        },
        {
          10030,
          LimitTypeKey
        },
        {
          10073,
          StopTypeKey
        },
        {
          10033,
          StopLimitTypeKey
        },
        {
          10076,
          OcoTypeKey
        },
        {
          10034,
          TrailingStopTypeKey
        },
        {
          10070,
          ManualTypeKey
        },
        {
          10072,
          StopLossTypeKey
        },
        {
          10071,
          TakeProfitTypeKey
        },
        {
          10075,
          TrailingStopLossTypeKey
        },
        {
          10077,
          CareLimitTypeKey
        }
      };
      OrderTypeCatalog.TypeIdsByKey = new Dictionary<string, int>();
      // Builds the reverse index; Add would throw if two ids shared a key, and the key constants
      // above are all distinct.
      foreach (KeyValuePair<int, string> keyValuePair in OrderTypeCatalog.TypeKeys)
        OrderTypeCatalog.TypeIdsByKey.Add(keyValuePair.Value, keyValuePair.Key);
      OrderTypeCatalog.DefaultKeys = new Dictionary<int, string>()
      {
        {
          10031,
          MarketDefaultKey
        },
        {
          10030,
          LimitDefaultKey
        },
        {
          10033,
          StopLimitDefaultKey
        },
        {
          10073,
          StopDefaultKey
        },
        {
          10076,
          OcoDefaultKey
        },
        {
          10034,
          TrailingStopDefaultKey
        },
        {
          10070,
          ManualDefaultKey
        }
      };
    }
  }
}
