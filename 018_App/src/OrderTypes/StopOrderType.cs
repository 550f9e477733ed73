/*
 * Models a stop order whose only price field is the stop price, added after the base receipt
 * property. Adjustment serves as its price everywhere: GetPrice, the trigger price and both spread
 * bounds, and no separate stop price is sent. Values are read back from the StopPrice leg and
 * copied in from positions, where the position's price takes precedence. Availability also
 * requires the stop-limit type whenever the heartbeat check passes.
 */
using System;
using System.Collections;
using System.Text;
using App.Messages;
using Charting;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.util;

namespace OrderTypes
{
  /// <summary>
  /// Стоп ордер
  /// </summary>
  public class StopOrderType : OrderTypeBase
  {
    /// <summary>
    /// Код типа ордера
    /// </summary>
    public override int OrderTypeId => 10073;

    public StopOrderType()
    {
      InitProperties();
    }

    protected override void InitProperties()
    {
      base.InitProperties();

      // Keeps the default SortIndex of 1 from CreatePriceProperty.
      DynProperty LStopPriceProp = OrderTypeBase.CreatePriceProperty( StopPricePropertyName );
      LStopPriceProp.ControlBinding = ControlBinder.DigitItem;
      Properties.Add( LStopPriceProp );
    }

    public override DynProperty GetProperty( string key, OrderDetails advancedParams )
    {
      DynProperty LResult = null;
      DynProperty p = DynProperty.FindProperty( Properties, key );
      if( p != null )
      {
        // Configure a clone, not the stored template.
        LResult = p.Clone();

        if( key == StopPricePropertyName ) //stop price
        {
          OrderTypeBase.ConfigurePrice( LResult, advancedParams );
          LResult.LocalizedName = Localization2.Translate( "panel.newOrderEntry.stopPricePanel" );
        }
        else
        {
          // Other known keys, such as the receipt property, go to the base.
          return base.GetProperty( key, advancedParams );
        }
      }

      return LResult;
    }

    public override ArrayList GetDependentProperties( DynProperty modifiedProp, ArrayList allProperties, OrderDetails advancedParams )
    {
      return new ArrayList();
    }

    public override void UpdatePricesFromPosition( PositionBase baseOrderPostion )
    {
      // The base's price step finds no Price property here and does nothing, but it does copy a
      // protective order's StopLimit into the stop price. Running it first lets a nonzero position
      // price overwrite that value, so StopLimit 1.2 and Price 1.3 leave 1.3.
      base.UpdatePricesFromPosition( baseOrderPostion );

      //свойства price не должно быть в параметрах/свойствах ордера

      if( baseOrderPostion.Price != 0 )
      {
        DynProperty LStopPriceProp = DynProperty.FindProperty( Properties, StopPricePropertyName );
        if( LStopPriceProp != null && LStopPriceProp.Value is double )
        {
          LStopPriceProp.Value = baseOrderPostion.Price;
        }
      }
    }

    /// <summary>
    /// For a stop order the value sent as price is the stop price (Adjustment).
    /// </summary>
    public override decimal GetPrice( OrderDetails advancedParams )
    {
      return advancedParams.Adjustment;
    }

    public override void GetTriggerPrices( OrderDetails advancedParams, out decimal price, out System.Nullable<decimal> stopPrice )
    {
      price = advancedParams.Adjustment;
      // The stop level is sent as the price, so no separate stop price is sent.
      stopPrice = null;
    }

    public override Nullable<bool> GetStopFlag()
    {
      // Returns true, compared with false in the base and null for stop-limit.
      return true;
    }

    public override string FormatAdditionalProperty( OrderMessageBase baseMessage )
    {
      IInstrument LInstr = baseMessage.Contract;
      // Prefers LimitPrice, then StopPrice, and formats NaN if neither is set. For example,
      // StopPrice 1.5 with no instrument gives "stopprice:1.5; ".
      double LPrice = baseMessage.LimitPrice ?? baseMessage.StopPrice ?? double.NaN;

      return string.Format( "stopprice:{0}; ", LInstr != null ? LInstr.formatPrice( LPrice, true ) : LPrice.ToString() );
    }

    public override double GetPriceValue( OrderDetails advParams )
    {
      double LResult = 0;
      if( advParams.Legs != null )
      {
        // Reads the StopPrice leg instead of Price; a missing or non-double value gives 0.
        DynProperty p = DynProperty.FindProperty( advParams.Legs, StopPricePropertyName );
        if( p != null && p.Value is double )
          LResult = (double)p.Value;
      }
      return LResult;
    }

    public override void AppendSlErrors( StringBuilder allErrorMessages, int Operation, Nullable<TriggerPrice> SlTriggerPrice )
    {
      // Both message sets compare with the stop price: Operation 10001 picks "More" for stop-loss
      // and "Less" for take-profit.
      if( Operation == 10001 )
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.slMoreStopPrice" ) );
      else
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.slLessStopPrice" ) );
    }

    public override void AppendTpErrors( StringBuilder allErrorMessages, int Operation, Nullable<TriggerPrice> TpTriggerPrice )
    {
      if( Operation == 10001 )
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.tpLessStopPrice" ) );
      else
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.tpMoreStopPrice" ) );
    }

    public override PriceBounds GetSpreads( OrderDetails advancedParams )
    {
      PriceBounds LResult = new PriceBounds();
      // The single stop level serves as both bounds.
      LResult.Low = LResult.High = advancedParams.Adjustment;

      return LResult;
    }

    public override AlertLevel2 GetPriceKind()
    {
      return AlertLevel2.StopPrice;
    }

    public override OrderTypeBase CreateNew()
    {
      return new StopOrderType();
    }

    public override bool IsAvailable( OrderDetails advancedParams )
    {
      // IsVisible serves as the session check, as in the base overload. When Utils.IsHeartbeatOk
      // is true, the stop-limit id 10033 must also be available; otherwise only this type's own
      // check counts.
      bool LResult = IsAvailable( OrderTypeId, advancedParams.Request, advancedParams.IsVisible );

      //Дополнительно проверяем доступность стоп-лимит ордера
      if( Utils.IsHeartbeatOk )
        return LResult &&
          IsAvailable( 10033, advancedParams.Request, advancedParams.IsVisible );

      return LResult;
    }
  }
}
