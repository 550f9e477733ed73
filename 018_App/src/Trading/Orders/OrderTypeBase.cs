/*
 * Base class for order-type definitions, each exposing an id and a Properties list of
 * OrderProperty entries. Shared helpers create price and time properties, fill them from the
 * instrument, and apply visibility and modify permissions to them. Reads fall back to 0 when a
 * property is missing or does not hold a double. BuildSummaryText renders the ExtraProperties of
 * an AdvancedParams by matching each entry to this type's own property through GetPropertyCopy.
 * The static members map ids to concrete subclasses and decide whether an order type may be used
 * for an instrument, its route and the session.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using bq;

namespace Trading.Orders
{
    public abstract class OrderTypeBase
  {
    /// <summary>
    /// Keys looked up through OrderProperty.aahe. They must equal the names the properties were
    /// created with, for example CreatePriceProperty("Price").
    /// </summary>
    public const string PriceProperty = "Price";
    public const string QuantityProperty = "Quantity";
    public const string SlProperty = "SL";
    public const string SllProperty = "SLL";
    public const string TpProperty = "TP";
    public const string StopPriceProperty = "StopPrice";
    public const string DateProperty = "Date";
    public const string TrailingStopPriceProperty = "Tr. Stop Price";
    public const string AllOrNoneProperty = "allOrNone";
    public const string HiddenValue = "hidden";
    public const string IcebergProperty = "iceberg";
    public const string DiscretProperty = "discret";
    public const string ProductTypeQtyProperty = "ProductTypeQty";
    public const string OrderEntryProperty = "panel.newOrderEntry.ReceivedBy";
    /// <summary>
    /// KeyValueSeparator goes between a property's name and value in the summary. ValueSeparator is
    /// the same "/" that AppendPropertyValue writes after each array element.
    /// </summary>
    public const string KeyValueSeparator = " = ";
    public const string ValueSeparator = "/";
    /// <summary>
    /// Untyped list; the lookups in this class treat its items as OrderProperty.
    /// </summary>
    public ArrayList Properties = new ArrayList();

    public abstract int OrderTypeId { get; }

    /// <summary>
    /// Resolves through OrderTypeCatalog, so an id missing from its table gives "type: N".
    /// </summary>
    public string OrderTypeKey => OrderTypeCatalog.GetOrderTypeKey(this.OrderTypeId);

    protected OrderTypeBase()
    {
    }

    protected virtual void AddOrderEntryProperty()
    {
      // The key equals OrderEntryProperty, which GetPropertyCopy checks before applying its
      // visibility rules.
      OrderProperty p = new OrderProperty("panel.newOrderEntry.ReceivedBy", (object) MessengerType.Unspecified, 185, "property.Order Entry");
      p.aaex = 0;
      p.aaev = false;
      // An aaes of 0 places this entry before price (1) and time (2) properties when
      // BuildSummaryText sorts by aaes.
      p.aaes = 0;
      p.aaey = PropertyType.ComboBox;
      this.Properties.Add(p);
    }

    /// <summary>Получить свойство с заполнением видимости свойства</summary>
    public virtual OrderProperty GetPropertyCopy(string key, AdvancedParams advancedParams)
    {
      // Returns null when this type has no property under the key, so BuildSummaryText drops
      // entries the type does not define.
      OrderProperty source = OrderProperty.aahe(this.Properties, key);
      OrderProperty copy = null;
      if (source != null)
      {
        copy = source.aafj();
        if (key == "panel.newOrderEntry.ReceivedBy")
        {
          // The received-by entry is shown only when IsStopAllowed and IsDealerAdmin both hold.
          // Otherwise it moves to the property.hidden group with aaeo false, which
          // CountVisibleProperties and BuildSummaryText both treat as not shown. Its items and
          // description are refilled on every call.
          bool showReceivedBy = advancedParams.IsStopAllowed && ReceivedByOptions.IsDealerAdmin();
          copy.ayni = showReceivedBy ? "property.Order Entry" : "property.hidden";
          copy.aaeo = showReceivedBy;
          copy.aaep = advancedParams.IsTriggerEnabled;
          copy.aado = ReceivedByOptions.GetReceivedByItems().ToArray();
          copy.aaeu = Localizer.aaqt("panel.newOrderEntry.ReceivedBy.descr");
        }
      }
      return copy;
    }

    /// <summary>
    /// Получить цену и стоп-цену по умолчанию для создаваемого ордера
    /// </summary>
    public virtual void GetDefaultPrices(AdvancedParams advancedParams, out Decimal price, out Decimal? stopPrice)
    {
      // The base default is a zero price and no stop price.
      price = 0M;
      stopPrice = new Decimal?();
    }

    public abstract OrderTypeBase CreateCopy();

    public abstract ArrayList UpdateDependentProperties(OrderProperty modifiedProp, ArrayList allProperties, AdvancedParams advancedParams);

    public abstract Decimal ComputeOrderVolume(AdvancedParams advancedParams);

    public abstract string GetOrderDescription(hr.OrderMessage baseMessage);

    /// <summary>
    /// Меняем значения в параметрах заявки, на основе данных из базового ордера (при необходимости)
    /// </summary>
    public virtual void SyncPricesFromPosition(OrderPosition baseOrderPostion)
    {
      // A zero baxv counts as no value and leaves Price alone. The is double check stops a
      // property holding another value type from being overwritten.
      if (baseOrderPostion.baxv != 0.0)
      {
        OrderProperty priceProperty = OrderProperty.aahe(this.Properties, "Price");
        if (priceProperty != null && priceProperty.ayng is double)
          priceProperty.ayng = baseOrderPostion.baxv;
      }
      // Only a ProtectiveOrder with a non-zero StopLimit updates StopPrice; any other position
      // returns here.
      if (!(baseOrderPostion is ProtectiveOrder protectiveOrder) || protectiveOrder.StopLimit == 0.0)
        return;
      OrderProperty stopPriceProperty = OrderProperty.aahe(this.Properties, "StopPrice");
      if (stopPriceProperty == null || !(stopPriceProperty.ayng is double))
        return;
      stopPriceProperty.ayng = protectiveOrder.StopLimit;
    }

    /// <summary>
    /// Формирование лога отправки заявки. Параметры текущего типа ордера
    /// </summary>
    public virtual string GetExtraMessage(hr.OrderMessage baseMessage)
    {
      return string.Empty;
    }

    /// <summary>
    /// Уровень срабатывания заявки для автоматического исполнения транзакции
    /// </summary>
    public virtual double GetBasePrice(AdvancedParams advParams)
    {
      double num = 0.0;
      if (advParams.ExtraProperties != null)
      {
        // Reads Price from advParams.ExtraProperties, not from this type's Properties. A missing
        // list, a missing property or a non-double value gives 0.
        OrderProperty priceProperty = OrderProperty.aahe(advParams.ExtraProperties, "Price");
        if (priceProperty != null && priceProperty.ayng is double)
          num = (double) priceProperty.ayng;
      }
      return num;
    }

    /// <summary>Конвертировать типизируемые свойства в строку для лога</summary>
    public string BuildSummaryText(AdvancedParams advancedParams, string splitter = "; ")
    {
      StringBuilder sb = new StringBuilder();
      // Null params, a null list or an empty list all give an empty string.
      if (advancedParams == null || advancedParams.ExtraProperties == null || advancedParams.ExtraProperties.Count == 0)
        return sb.ToString();
      System.Collections.Generic.List<OrderProperty> list = ((IEnumerable) advancedParams.ExtraProperties).Cast<OrderProperty>().ToList<OrderProperty>();
      // Sorts ascending by aaes, so order entry (0) precedes price (1) and time (2) properties.
      // List.Sort is not stable, so entries with equal aaes may change their relative order.
      list.Sort((Comparison<OrderProperty>) ((x, y) => x.aaes > y.aaes ? 1 : (x.aaes >= y.aaes ? 0 : -1)));
      for (int index = 0; index < list.Count; ++index)
      {
        // This type's property supplies the name, group and visibility, while aaep and the value
        // come from the passed entry. Example: an SL entry with value 1.25 and an empty aynt
        // appends its name text followed by " = 1.25; ".
        OrderProperty p = this.GetPropertyCopy(list[index].aynf, advancedParams);
        if (p != null)
        {
          p.aaep = list[index].aaep;
          // Skips hidden properties, Price, StopPrice and entries whose aaep is false. When
          // anything is written, the result ends with a trailing splitter.
          if (!(p.ayni == "property.hidden") && !(p.aynf == "Price") && !(p.aynf == "StopPrice") && p.aaep)
          {
            p.ayng = list[index].ayng;
            AppendPropertyName(p, sb);
            AppendPropertyValue(p, sb, splitter);
          }
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Разрешить или запретить изменение цен заявки на основе базового ордера
    /// </summary>
    public void ApplyModifyPermissions(OrderPosition baseOrderPosition, AdvancedParams orderTypeAdvancedParams)
    {
      // The returned dictionary must contain both keys, because the indexer throws
      // KeyNotFoundException otherwise.
      System.Collections.Generic.Dictionary<string, bool> permissions = hv.ExerciseChecker.wmp(baseOrderPosition, orderTypeAdvancedParams.IsManual);
      bool allowModifyPrice = permissions["allowModifyPrice"];
      bool allowModifyStopPrice = permissions["allowModifyStopPrice"];
      OrderProperty property = OrderProperty.aahe(this.Properties, "Price");
      if (property != null)
        property.aaep = allowModifyPrice;
      property = OrderProperty.aahe(this.Properties, "StopPrice");
      if (property != null)
        property.aaep = allowModifyStopPrice;
      // The trailing stop price follows allowModifyPrice, not allowModifyStopPrice.
      property = OrderProperty.aahe(this.Properties, "Tr. Stop Price");
      if (property != null)
        property.aaep = allowModifyPrice;
    }

    private static void AppendPropertyName(OrderProperty prop, StringBuilder sb)
    {
      // A non-empty aynt is used as is. Otherwise "property." + aynf is used when Localizer.aaqr
      // returns true for it, and the bare aynf is passed to Localizer.aaqt when it does not.
      if (string.IsNullOrEmpty(prop.aynt))
      {
        if (Localizer.aaqr("property." + prop.aynf))
          sb.Append(Localizer.aaqt("property." + prop.aynf));
        else
          sb.Append(Localizer.aaqt(prop.aynf));
      }
      else
        sb.Append(prop.aynt);
    }

    private static void AppendPropertyValue(OrderProperty prop, StringBuilder sb, string splitter)
    {
      string empty = string.Empty;
      // Array values are written one element at a time, each followed by "/", so {1.5, 2.0} gives
      // "1.5/2/" with a trailing slash.
      if (!(prop.ayng is object[]))
      {
        empty = FormatPropertyValue(prop.ayng);
      }
      else
      {
        foreach (object obj in prop.ayng as object[])
          empty = empty + FormatPropertyValue(obj) + "/";
      }
      // AppendPropertyName has already written the name just before this, so only " = ", the value
      // and the splitter are appended.
      sb.Append(OrderTypeBase.KeyValueSeparator + empty + splitter);
    }

    protected static OrderProperty CreatePriceProperty(string name)
    {
      // Starts at 0.0 with aynp 0, aynq 9999999999 and aynn 1E-05. ConfigurePriceProperty later
      // replaces the value, precision, aynp and aynn from the instrument but keeps aynq, which it
      // wraps in an InstrumentLimit.
      OrderProperty p = new OrderProperty(name, (object) 0.0, 1, "property.Order Entry", "");
      p.aaes = 1;
      p.aynp = 0.0;
      p.aynq = 9999999999.0;
      p.aynn = 1E-05;
      // Tr. Stop Price takes Price as its ayny, and every other name uses itself.
      p.ayny = name == "Tr. Stop Price" ? "Price" : name;
      p.ayno = 5;
      // Starts aado with one element; ConfigurePriceProperty appends an InstrumentLimit as the
      // second.
      p.aado = new object[1]{ true };
      return p;
    }

    protected static OrderProperty CreateTimeProperty(string name)
    {
      // The initial value is the Ticks of Utils.ayqi stored as a double. Its aaes of 2 sorts it
      // after price properties in the summary.
      OrderProperty p = new OrderProperty(name, (object) (double) com.TalnoNor.Trading.util.Utils.ayqi.Ticks, 5, "property.Order Entry", "");
      p.aaes = 2;
      p.ayny = name;
      p.aado = new object[3]
      {
        bq.bsr.DateTime,
        default(bq.bss),
        true
      };
      return p;
    }

    protected static void ConfigurePriceProperty(OrderProperty dp, AdvancedParams advancedParams)
    {
      // A null property, or a null instrument, leaves dp unchanged.
      if (dp == null)
        return;
      GAIB instrument = advancedParams.Instrument;
      com.TalnoNor.Trading.cache.Account account = advancedParams.Account;
      if (instrument == null)
        return;
      // With IsEnabled, the value starts at the bid rounded to the point size, or at MinDelta when
      // the bid is NaN.
      if (advancedParams.IsEnabled)
      {
        double bid = instrument.Level1.getBid(account);
        if (!double.IsNaN(bid))
          dp.ayng = (double) instrument.RoundPriceToNearestPointSize(bid);
        else
          dp.ayng = (double) instrument.MinDelta;
      }
      dp.ayno = instrument.getPrecision();
      dp.aynp = instrument.MinDelta;
      dp.aynn = (double) instrument.MinDelta;
      // In Modify mode ayns keeps its current value. Otherwise it comes from the ListService entry
      // for the instrument, or from PriceIncKoef when there is no entry.
      if (advancedParams.OrderKind != OrderStateKind.Modify)
      {
        ha.cmb cmb = hv.AppContext.axjs.ListService.axxn.alio(instrument);
        dp.ayns = cmb == null ? (double) instrument.getInstrumentTypeSettings().PriceIncKoef : cmb.bakl;
      }
      dp.aynr = instrument.MinDelta;
      object[] aado = dp.aado;
      // Array.Resize allocates a new array and only updates the local variable, so the result must
      // be written back to dp.aado. Each call appends one more InstrumentLimit.
      Array.Resize<object>(ref aado, aado.Length + 1);
      aado[aado.Length - 1] = new InstrumentLimit(instrument, (Decimal) dp.aynq);
      dp.aado = aado;
    }

    /// <summary>
    /// Проверка прав доступа. Если настроек аккаунта нет - идет проверка настроек источника данных
    /// </summary>
    protected static bool IsRuleAllowed(
      com.TalnoNor.Trading.cache.Account account,
      string rule)
    {
      // Without an account, the rule is checked through hv.AppContext. With an account, a null
      // DataCache gives false through the ?. and ?? chain.
      return account == null ? hv.AppContext.axjs.ugo.vnw(rule, (com.TalnoNor.Trading.cache.Account) null) : account.DataCache?.axlk.IsAllowed(rule, account) ?? false;
    }

    /// <summary>
    /// Количество видимых параметров в форме создания заявки: определяет положение SL и TP панелей (при этом учитывая аккаунт)
    /// </summary>
    public static int CountVisibleProperties(ArrayList allProperties)
    {
      int num = 0;
      for (int index = 0; index < allProperties.Count; ++index)
      {
        // Counts entries that are outside the property.hidden group and have aaeo set. Every item
        // must be an OrderProperty, or the cast throws InvalidCastException.
        if (((OrderProperty) allProperties[index]).ayni != "property.hidden" && ((OrderProperty) allProperties[index]).aaeo)
          ++num;
      }
      return num;
    }

    /// <summary>Создать класс свойств заявки по типу ордера</summary>
    public static OrderTypeBase CreateForOrderType(int id)
    {
        // Each call returns a new instance. Ids not listed here, including 10071, 10072 and 10075
        // from OrderTypeCatalog, get a SimpleOrderProperties.
        switch (id)
        {
            case 10030:
                return new LimitOrder();
            case 10031:
                return new MarketOrder();
            case 10033:
                return new StopLimitOrder();
            case 10034:
                return new TrailingStopOrder();
            case 10070:
                return new ManualOrderProperties();
            case 10073:
                return new StopOrder();
            case 10076:
                return new StopLimitOrderProperties();
            case 10077:
                return new CareOrder2();
            default:
                return new SimpleOrderProperties();
        }
    }

    /// <summary>Получить параметр типа ордера - для получения инфо</summary>
    public static double GetParameterValue(
      ArrayList orderTypeParameters,
      string name)
    {
      // Uses the same fallback as GetBasePrice: a missing property or a non-double value gives 0.
      double num = 0.0;
      OrderProperty property = OrderProperty.aahe(orderTypeParameters, name);
      if (property != null && property.ayng is double)
        num = (double) property.ayng;
      return num;
    }

    /// <summary>
    /// Определение доступности типа ордера к выбору (учитывая аккаунт, инструмент, расчётный день и время)
    /// </summary>
    public virtual bool? GetAllowedSessionState() => new bool?(false);

    /// <summary>Получить сообщение об ошибке для SL выбранного типа</summary>
    public virtual void AppendSlError(
      StringBuilder allErrorMessages,
      int Operation,
      com.TalnoNor.Trading.commons.TriggerPrice? SlTriggerPrice)
    {
      // An Operation of 10001 selects one message, and any other value selects the other.
      if (Operation == 10001)
        allErrorMessages.AppendLine(Localizer.aaqt("general.trading.slMoreOpenPrice"));
      else
        allErrorMessages.AppendLine(Localizer.aaqt("general.trading.slLessOpenPrice"));
    }

    /// <summary>Получить сообщение об ошибке для TP выбранного типа</summary>
    public virtual void AppendTpError(
      StringBuilder allErrorMessages,
      int Operation,
      com.TalnoNor.Trading.commons.TriggerPrice? TpTriggerPrice)
    {
      if (Operation == 10001)
        allErrorMessages.AppendLine(Localizer.aaqt("general.trading.tpLessOpenPrice"));
      else
        allErrorMessages.AppendLine(Localizer.aaqt("general.trading.tpMoreOpenPrice"));
    }

    public virtual SessionStatus GetDefaultValidity() => default(SessionStatus);

    /// <summary>
    /// Определение доступности типа ордера для создания ордера (владелец источник данных)
    /// </summary>
    public virtual bool IsOrderTypeAllowed(AdvancedParams advancedParams)
    {
      // IsVisible is passed as checkSession, so it decides whether the instrument's own
      // IsAllowOrderType check applies.
      return this.IsOrderTypeAllowed(this.OrderTypeId, advancedParams.Instrument, advancedParams.IsVisible);
    }

    /// <summary>
    /// Прямое определение доступности типа ордера для инструмента ордера (учитывая сессию)
    /// </summary>
    protected bool IsOrderTypeAllowed(int orderTypeID, GAIB instrument, bool checkSession = true)
    {
      // A missing instrument, or one that is an NAMB, is never allowed.
      if (instrument == null)
        return false;
      if (instrument is NAMB)
        return false;
      string routeName = instrument.RouteName;
      // The TESTER route allows every order type before any key or route check runs.
      if (routeName == LorbeVik.Cache.Routes.RouteNames.TESTER.ToString())
        return true;
      // The type is refused when Localizer.aaqy returns true for its key.
      if (Localizer.aaqy(OrderTypeCatalog.GetOrderTypeKey(orderTypeID)))
        return false;
      com.TalnoNor.Trading.cache.Route routeInfo = instrument.DataCache?.axlp.GAoB(routeName);
      bool flag = routeInfo != null && routeInfo.IsAllowableOrderType(orderTypeID);
      // The non-short-circuit & means IsAllowOrderType still runs when checkSession is true, even
      // if flag is already false.
      return flag & (!checkSession || instrument.IsAllowOrderType(orderTypeID));
    }

    internal static string FormatPropertyValue(object value)
    {
      // Doubles go through decimal, which keeps at most 15 significant digits, and the pattern
      // prints them without exponent or trailing zeros. So 1E-05 gives "0.00001" and 2.50 gives
      // "2.5".
      if (value is double)
        return ((Decimal) (double) value).ToString("0.######################");
      return value.ToString();
    }
  }
}
