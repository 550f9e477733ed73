/*
 * Defines the shared model for order types. Each subclass keeps a list of DynProperty templates,
 * builds it in its constructor through InitProperties, and hands out configured clones through
 * GetProperty. The same property keys link these templates to the OrderDetails.Legs values, which
 * BuildDescription and GetPriceValue read back by name. Static helpers create and configure price
 * and date fields, format values, check rules, and map numeric ids to instances in
 * CreateOrderType. Virtual members supply defaults for availability, trigger prices, stop flag,
 * price kind and validation messages, which subclasses override as needed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Messages;
using Charting;
using LorbeVik.Cache.Routes;
using com.TalnoNor.Configuration;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.Configuration.Gui;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using TradeHistory;
using InstrumentDefaults;
using ContactMethod = Trading.Orders.MessengerType;
using OrderEntryRules = Trading.Orders.ReceivedByOptions;

namespace OrderTypes
{
  /// <summary>
  /// Базовый класс для типов ордеров
  /// </summary>
  public abstract partial class OrderTypeBase
  {
    /// <summary>
    /// These keys are shared by property templates, legs and lookups; renaming one breaks the match
    /// between them.
    /// </summary>
    public const string PricePropertyName = "Price";
    public const string QuantityPropertyName = "Quantity";
    public const string SLPropertyName = "SL";
    public const string SLLPropertyName = "SLL";
    public const string TPPropertyName = "TP";
    public const string StopPricePropertyName = "StopPrice";
    public const string DatePropertyName = "Date";
    public const string TrStopPricePropertyName = "Tr. Stop Price";
    public const string AllOrNonePropertyName = "allOrNone";
    public const string HiddenPropertyName = "hidden";
    public const string IcebergPropertyName = "iceberg";
    public const string DiscretPropertyName = "discret";
    public const string ProductTypeQtyPropertyName = "ProductTypeQty";
    public const string ReceivedByPropertyName = "panel.newOrderEntry.ReceivedBy";
    /// <summary>
    /// BuildDescription writes pairs as "Name = 1.5; ", and PathSeparator joins array values.
    /// </summary>
    public const string KeyValueSeparator = " = ";
    public const string PathSeparator = "/";

    /// <summary>
    /// Код типа ордера
    /// </summary>
    public abstract int OrderTypeId { get; }

    public abstract OrderTypeBase CreateNew();

    public abstract ArrayList GetDependentProperties( DynProperty modifiedProp, ArrayList allProperties, OrderDetails advancedParams );

    public abstract decimal GetPrice( OrderDetails advancedParams );

    public abstract PriceBounds GetSpreads( OrderDetails advancedParams );

    public abstract string FormatAdditionalProperty( OrderMessageBase baseMessage );

    /// <summary>
    /// Строковый код типа ордера
    /// </summary>
    public string OrderTypeName
    {
      get
      {
        // The string key comes from OrderTypeMapper for the numeric id, and IsAvailable uses the
        // same key to hide types by locale.
        return OrderTypeMapper.GetPropertyKey( OrderTypeId );
      }
    }

    /// <summary>
    /// Список свойств ордера данного типа
    /// </summary>
    public ArrayList Properties = new ArrayList();

    /// <summary>
    /// The constructor adds nothing, so each subclass constructor must call InitProperties or the
    /// property list stays empty.
    /// </summary>
    protected OrderTypeBase()
    {
    }
    protected virtual void InitProperties()
    {
      // Subclasses that call base.InitProperties get this receipt property first; GetProperty
      // later decides whether it is shown.
      DynProperty LReceivedByProp = new DynProperty( "panel.newOrderEntry.ReceivedBy", ContactMethod.Unspecified, 185,
        "property.Order Entry" );
      LReceivedByProp.ValueType = 0;
      LReceivedByProp.IsSerializable = false;
      LReceivedByProp.SortIndex = 0;
      LReceivedByProp.ControlBinding = ControlBinder.EnumItems;
      Properties.Add( LReceivedByProp );
    }
    /// <summary>
    /// Возвращает свойство ордера по его ключу
    /// </summary>
    public virtual DynProperty GetProperty( string key, OrderDetails advancedParams )
    {
      DynProperty LResult = null;
      DynProperty p = DynProperty.FindProperty( Properties, key );
      if( p != null )
      {
        // Clone so that the group, flags and items set on each call do not leak into the template.
        LResult = p.Clone();

        //Сетит комбо РК
        if( key == ReceivedByPropertyName )
        {
          // The property is shown and enabled only when IsBreakEven is set and the dealer admin
          // check passes. Otherwise it moves to the hidden group, which BuildDescription and
          // CountVisibleProperties both skip.
          bool LVisible = advancedParams.IsBreakEven && OrderEntryRules.IsDealerAdmin();
          LResult.Group = LVisible ? "property.Order Entry" : "property.hidden";
          LResult.EnabledWhenTrue = LVisible;
          // EnabledWhenFalse follows IsOcoLinked here, but BuildDescription overwrites it with the
          // leg's own flag.
          LResult.EnabledWhenFalse = advancedParams.IsOcoLinked;
          LResult.Items = OrderEntryRules.GetReceivedByItems().ToArray();
          LResult.SearchText = Localization2.Translate( "panel.newOrderEntry.ReceivedBy.descr" );
        }
      }

      return LResult;
    }



    /// <summary>
    /// Подготавливает поля цены и стоп цены для отправки ордера.
    /// </summary>
    public virtual void GetTriggerPrices( OrderDetails advancedParams, out decimal price, out Nullable<decimal> stopPrice )
    {
      // Default for types without trigger prices: a zero price and no stop price.
      price = 0;
      stopPrice = null;
    }

    /// <summary>
    /// Обновляет свойство ордера значением из ордера
    /// </summary>
    public virtual void UpdatePricesFromPosition( PositionBase baseOrderPostion )
    {
      // A zero position price counts as unset and leaves the template alone. The value is replaced
      // only when the template already holds a double.
      if( baseOrderPostion.Price != 0 )
      {
        DynProperty p = DynProperty.FindProperty( Properties, PricePropertyName );
        if( p != null && p.Value is double )
        {
          p.Value = baseOrderPostion.Price;
        }
      }

      // Only protective orders carry StopLimit. It is copied into the stop price template under
      // the same nonzero and double rules.
      ProtectiveOrder o = baseOrderPostion as ProtectiveOrder;
      if( o != null && o.StopLimit != 0 )
      {
        DynProperty p = DynProperty.FindProperty( Properties, StopPricePropertyName );
        if( p != null && p.Value is double )
        {
          p.Value = o.StopLimit;
        }
      }
    }

    /// <summary>
    /// Возвращает строку, которая выводится в уведомлении об открытии ордера
    /// </summary>
    public virtual string GetOpenNotificationText( OrderMessageBase baseMessage )
    {
      return string.Empty;
    }


    public virtual double GetPriceValue( OrderDetails advParams )
    {
      double LResult = 0;
      // Reads the "Price" leg. Missing legs, a missing entry or a non-double value all give 0.
      if( advParams.Legs != null )
      {
        DynProperty p = DynProperty.FindProperty( advParams.Legs, "Price" );
        if( p != null && p.Value is double )
          LResult = (double)p.Value;
      }
      return LResult;
    }

    public string BuildDescription( OrderDetails advancedParams, string splitter = "; " )
    {
      StringBuilder LBuilder = new StringBuilder();
      // Null details or an empty leg list give an empty string.
      if( advancedParams == null || 
        advancedParams.Legs == null || 
        advancedParams.Legs.Count == 0 )
        return LBuilder.ToString();

      List<DynProperty> LList = advancedParams.Legs.Cast<DynProperty>().ToList();
      //упорядочиваем в порядке возрастания
      LList.Sort( delegate( DynProperty x, DynProperty y )
      {
        if( x.SortIndex > y.SortIndex ) return 1;
        if( x.SortIndex < y.SortIndex ) return -1;

        return 0;
      } );

      for( int i = 0; i < LList.Count; i++ )
      {
        // Uses this type's configured template, so a leg name this type does not define returns
        // null and is skipped.
        DynProperty LProp = GetProperty( LList[i].Name, advancedParams );

        //Не выводим price/stopprice
        if( LProp != null )
        {
          // The leg's EnabledWhenFalse replaces the value GetProperty set, so the leg decides
          // whether the entry is listed.
          LProp.EnabledWhenFalse = LList[i].EnabledWhenFalse;
          // Hidden, price and stop price entries are never listed. For example, a passing leg with
          // value 2.5 adds its display name followed by " = 2.5; " with the default splitter.
          if( LProp.Group != "property.hidden"
            && LProp.Name != PricePropertyName
            && LProp.Name != StopPricePropertyName
            && LProp.EnabledWhenFalse )
          {
            LProp.Value = LList[i].Value;
            AppendPropertyName( LProp, LBuilder );
            AppendPropertyValue( LProp, LBuilder, splitter );
          }
        }
      }
      return LBuilder.ToString();
    }

    /// <summary>
    /// Рассчитывает доступы поля на основании позиции
    /// </summary>
    public void ApplyPermissions( PositionBase baseOrderPosition, OrderDetails orderTypeAdvancedParams )
    {
      // Indexing throws KeyNotFoundException if the dictionary lacks either key. The flags are
      // written into the templates in Properties, so clones made later by GetProperty carry them.
      Dictionary<string, bool> LParams = TradeHistory.TradeAllowance.GetModifyPermissions( baseOrderPosition, orderTypeAdvancedParams.IsEnabled );
      bool LAllowModifyPrice = LParams["allowModifyPrice"];
      bool LAllowModifyStopPrice = LParams["allowModifyStopPrice"];

      DynProperty LProp = null;
      //price
      LProp = DynProperty.FindProperty( Properties, PricePropertyName );
      if( LProp != null ) LProp.EnabledWhenFalse = LAllowModifyPrice;
      //stop price
      LProp = DynProperty.FindProperty( Properties, StopPricePropertyName );
      if( LProp != null ) LProp.EnabledWhenFalse = LAllowModifyStopPrice;
      //trail stop
      LProp = DynProperty.FindProperty( Properties, TrStopPricePropertyName );
      // The trailing stop follows the price permission, not the stop price permission.
      if( LProp != null ) LProp.EnabledWhenFalse = LAllowModifyPrice;

    }

    static private void AppendPropertyName( DynProperty prop, StringBuilder sb )
    {
      // The name is chosen in this order: an explicit LocalizedName, then the "property."-prefixed
      // key if the localization has it, then the bare name translated.
      if( string.IsNullOrEmpty( prop.LocalizedName ) )
      {
        if( Localization2.HasKey( "property." + prop.Name ) )
          sb.Append( Localization2.Translate( "property." + prop.Name ) );
        else
          sb.Append( Localization2.Translate( prop.Name ) );
      }
      else
      {
        sb.Append( prop.LocalizedName );
      }
    }
    static private void AppendPropertyValue( DynProperty prop, StringBuilder sb, string splitter )
    {
      string LValue = string.Empty;
      if( prop.Value is object[] )
      {
        // Array values are joined with "/" and keep a trailing separator, so {1.5, 2} becomes
        // "1.5/2/".
        foreach( object val in ( prop.Value as object[] ) )
          LValue += FormatValue( val ) + PathSeparator;
      }
      else
      {
        LValue = FormatValue( prop.Value );
      }
      // With the default splitter this appends " = 1.5/2/; " after the name, which was appended
      // before this call.
      sb.Append( KeyValueSeparator + LValue + splitter );
    }
    static internal string FormatValue( object value )
    {
      if( value is double )
      {
        // Converting to decimal makes the fixed format print plain digits: 0.00001 prints as
        // "0.00001", where double.ToString gives "1E-05".
        decimal LValue = (decimal)( (double)value );
        return LValue.ToString( "0.######################" );
      }

      return value.ToString();
    }


    /// <summary>
    /// Приватный метод. Создает стандартное поле для ордера
    /// </summary>
    protected static DynProperty CreatePriceProperty( string name )
    {
      // These generic limits hold until ConfigurePrice overwrites the precision, minimum and
      // increment from the instrument.
      DynProperty LResult = new DynProperty( name, 0.0, 1, "property.Order Entry", "" );
      LResult.SortIndex = 1;
      LResult.MinValue = 0.0;
      LResult.MaxValue = 9999999999.0;
      LResult.Increment = 0.00001;
      // The trailing stop field is displayed under the Price name.
      LResult.ValueDisplayName = name == TrStopPricePropertyName ? PricePropertyName : name;
      LResult.DecimalPlaces = 5;

      // Items starts with one entry, and ConfigurePrice appends an instrument limit after it.
      LResult.Items = new object[] { true };

      return LResult;
    }
    /// <summary>
    /// Создает поле типа время
    /// </summary>
    protected static DynProperty CreateDateProperty( string name )
    {
      // The default is the current server UTC time in ticks, held as a double.
      DynProperty LResult = new DynProperty( name, (double)Utils.ServerUtcTime.Ticks, 5, "property.Order Entry", "" );
      LResult.SortIndex = 1;
      LResult.ValueDisplayName = name;
      LResult.Items = new object[] { PropertyKindA.GoodTillTime, PropertyKindB.Coming, true };
      return LResult;
    }
    /// <summary>
    /// Заполняет характеристики цены
    /// </summary>
    protected static void ConfigurePrice( DynProperty dp, OrderDetails advancedParams )
    {
      // A null property is ignored. With no instrument, the property keeps its generic settings.
      if( dp == null )
        return;

      IInstrument s = advancedParams.Request;
      Account account = advancedParams.TradingAccount;

      //Для выбора точек вокруг обратной цены
      if( s != null )
      {
        // For active details the value starts at the current bid rounded to the instrument's point
        // size, or at the minimum step when no bid is available.
        if( advancedParams.IsActive )
        {
          double p = s.Level1.getBid( account );
          if( !double.IsNaN( p ) )
            dp.Value = (double)s.RoundPriceToNearestPointSize( p );
          else
            dp.Value = s.MinDelta;
        }

        dp.DecimalPlaces = s.getPrecision();
        dp.MinValue = s.MinDelta;
        dp.Increment = (double)s.MinDelta;
        // Option triggers keep the existing DefaultMaxValue. Otherwise the per-instrument alert
        // setting is used, falling back to the instrument type's coefficient.
        if( advancedParams.Triggers != AlertKind.Option )
        {
          InstrumentTypeDefaults pr = TradeApplication.Instance.Session.AlertSettings.GetInstrumentSettings( s );
          dp.DefaultMaxValue = pr == null ? (double)s.getInstrumentTypeSettings().PriceIncKoef : pr.PriceIncrementTicks;
        }
        dp.DefaultMinValue = (double)s.MinDelta;

        //Custom parameter
        object[] LParams = dp.Items;
        // Array.Resize allocates a new array, so the template's Items array is untouched. Each
        // call adds one InstrumentLimit built from the current MaxValue.
        Array.Resize( ref LParams, LParams.Length + 1 );
        LParams[LParams.Length - 1] = new InstrumentLimit( s, (decimal)dp.MaxValue );
        dp.Items = LParams;
      }
    }

    /// <summary>
    /// Проверяет доступность правила
    /// </summary>
    protected static bool IsRuleAllowed( Account account, string rule )
    {
      // Without an account, the application-wide trade manager decides; with one, the account's
      // cached rules decide.
      if( account == null )
        return TradeApplication.Instance.TradeManager.IsFunctionAllowed( rule, null );
      else
        return account.DataCache.Rules.IsAllowed( rule, account );
    }


    /// <summary>
    /// Возвращает количество свойств для изменения
    /// </summary>
    public static int CountVisibleProperties( ArrayList allProperties )
    {
      int ReturnValue = 0;

      for( int i = 0; i < allProperties.Count; i++ )
      {
        // Counts properties outside the hidden group that are EnabledWhenTrue. For example, three
        // properties with one hidden and one disabled count as 1. Each element must be a
        // DynProperty, or the cast throws.
        if( ( (DynProperty)allProperties[i] ).Group != "property.hidden" && ( (DynProperty)allProperties[i] ).EnabledWhenTrue )
          ReturnValue++;
      }

      return ReturnValue;
    }

    /// <summary>
    /// Возвращает инстаннс типа ордера 
    /// </summary>
    public static OrderTypeBase CreateOrderType( int id )
    {
      OrderTypeBase LResult = null;

      // Maps numeric ids to types. Any unlisted id, including 0, gives MarketOrderType2, so the
      // result is never null.
      switch( id )
      {
        case 10031:
          LResult = new MarketOrderType();
          break;
        case 10030:
          LResult = new LimitOrderType();
          break;
        case 10073:
          LResult = new StopOrderType();
          break;
        case 10033:
          LResult = new StopLimitOrderType();
          break;
        case 10034:
          LResult = new TrailingStopOrderType();
          break;
        case 10070:
          LResult = new ManualOrderType();
          break;
        case 10076:
          LResult = new StopLimitOrderType2();
          break;
        default:
          LResult = new MarketOrderType2();
          break;
      }
      return LResult;
    }

    public static double GetPropertyValue( ArrayList orderTypeParameters, string name )
    {
      double LResult = 0;
      DynProperty p = DynProperty.FindProperty( orderTypeParameters, name );
      // Missing or non-double values read as 0, so a stored 0 and a missing field look the same.
      if( p != null && p.Value is double )
        LResult = (double)p.Value;
      return LResult;
    }

    /// <summary>
    /// Признак обязательной заявки при размещении связанной заявки
    /// </summary>
    public virtual Nullable<bool> GetStopFlag()
    {
      // The default is false; StopLimitOrderType returns null and StopOrderType returns true.
      return false;
    }

    /// <summary>
    /// Сообщение об ошибке в поле стоп от обратной цены
    /// </summary>
    public virtual void AppendSlErrors( StringBuilder allErrorMessages, int Operation, Nullable<TriggerPrice> SlTriggerPrice )
    {
      // Operation 10001 selects the "More" stop-loss message and other values select "Less". The
      // trigger argument is ignored.
      if( Operation == 10001 )
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.slMoreOpenPrice" ) );
      else
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.slLessOpenPrice" ) );
    }

    /// <summary>
    /// Сообщение об ошибке в поле тейк-профит от обратной цены
    /// </summary>
    public virtual void AppendTpErrors( StringBuilder allErrorMessages, int Operation, Nullable<TriggerPrice> TpTriggerPrice )
    {
      if( Operation == 10001 )
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.tpLessOpenPrice" ) );
      else
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.tpMoreOpenPrice" ) );
    }

    /// <summary>
    /// Признак используемой цены для стоп/тейк ордеров
    /// </summary>
    public virtual AlertLevel2 GetPriceKind()
    {
      return AlertLevel2.OpenPrice;
    }


    /// <summary>
    /// Проверяет доступность выбранного типа ордера и его параметров в торговой позиции
    /// </summary>
    public virtual bool IsAvailable( OrderDetails advancedParams )
    {
      // IsVisible is passed as the session-check flag.
      return IsAvailable( OrderTypeId, advancedParams.Request, advancedParams.IsVisible );
    }

    /// <summary>
    /// Проверяет доступность выбранного типа ордера и его параметров в торговой позиции
    /// </summary>
    protected bool IsAvailable( int orderTypeID, IInstrument instrument, bool checkSession = true )
    {
      if( instrument == null )
        return false;

      // Portfolio instruments are rejected here; MarketOrderType accepts them before this check
      // runs.
      if( instrument is Trading.Orders.PortfolioInstrument )
        return false;

      string LRouteName = instrument.RouteName;
      // The tester route allows every order type and skips the locale and route checks.
      if( LRouteName == RouteNames.TESTER.ToString() )
        return true;

      // A type whose key is hidden in the current locale is unavailable.
      if( Localization2.IsHiddenLocale( OrderTypeMapper.GetPropertyKey( orderTypeID ) ) )
        return false;

      Route route = instrument.DataCache.RouteCache.FindRouteByName( LRouteName );
      // The route must exist and allow the type. The instrument's own check runs only when
      // checkSession is true.
      return route != null
        && route.IsAllowableOrderType( orderTypeID )
        && ( !checkSession || instrument.IsAllowOrderType( orderTypeID ) );
    }

  }
}
