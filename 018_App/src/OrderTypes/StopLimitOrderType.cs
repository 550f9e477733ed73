/*
 * Models a stop-limit order with two price fields, a stop price and a limit price, each configured
 * for the instrument when requested. As in the limit type, Fee is the price and Adjustment is the
 * stop price, both for sending and for the zero-width spread. Message text reuses
 * LimitOrderType.FormatPriceText for the price part, and open notifications add stop text built
 * from LimitPrice. Its stop flag is null, unlike true for the stop type and false for the base.
 */
using System;
using App.Messages;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using System.Collections;
using System.Text;

namespace OrderTypes
{
  /// <summary>
  /// Стоп-лимит ордер
  /// </summary>
  public class StopLimitOrderType : OrderTypeBase
  {
    public override int OrderTypeId => 10033;

    public StopLimitOrderType()
    {
      InitProperties();
    }
    protected override void InitProperties()
    {
      base.InitProperties();

      DynProperty LPriceProp = OrderTypeBase.CreatePriceProperty( PricePropertyName );
      LPriceProp.ControlBinding = ControlBinder.DigitItem;
      // The limit price sorts after the stop price, which gets SortIndex 0.
      LPriceProp.SortIndex = 1;
      Properties.Add( LPriceProp );

      DynProperty LStopPriceProp = OrderTypeBase.CreatePriceProperty( StopPricePropertyName );
      LStopPriceProp.ControlBinding = ControlBinder.DigitItem;
      LStopPriceProp.SortIndex = 0;
      Properties.Add( LStopPriceProp );
    }
    public override DynProperty GetProperty( string key, OrderDetails advancedParams )
    {
      DynProperty LResult = null;
      DynProperty p = DynProperty.FindProperty( Properties, key );
      if( p != null )
      {
        // Clone so that translation and instrument configuration stay off the stored template.
        LResult = p.Clone();

        //Панельки комментариев из переводов
        switch( key )
        {
          case PricePropertyName:
            // Both price fields get the same instrument configuration and differ only in their
            // translated label.
            LResult.LocalizedName = Localization2.Translate( "panel.newOrderEntry.limitPricePanel" );
            OrderTypeBase.ConfigurePrice( LResult, advancedParams );
            break;
          case StopPricePropertyName:
            LResult.LocalizedName = Localization2.Translate( "panel.newOrderEntry.stopPricePanel" );
            OrderTypeBase.ConfigurePrice( LResult, advancedParams );
            break;
          default:
            // Any other existing key, such as the receipt property, is handled by the base.
            return base.GetProperty( key, advancedParams );
        }
      }
      return LResult;
    }

    public override ArrayList GetDependentProperties( DynProperty modifiedProp, ArrayList allProperties, OrderDetails advancedParams )
    {
      // For this type, no field updates another when it changes.
      return new ArrayList();
    }

    public override decimal GetPrice( OrderDetails advancedParams )
    {
      return advancedParams.Fee;
    }

    public override PriceBounds GetSpreads( OrderDetails advancedParams )
    {
      PriceBounds LResult = new PriceBounds();
      // Both bounds equal Fee, giving a zero-width range.
      LResult.Low = LResult.High = advancedParams.Fee;

      return LResult;
    }

    public override void GetTriggerPrices( OrderDetails advancedParams, out decimal price, out System.Nullable<decimal> stopPrice )
    {
      price = advancedParams.Fee;
      // Unlike the plain stop type, a stop price is sent alongside the price.
      stopPrice = advancedParams.Adjustment;
    }

    public override Nullable<bool> GetStopFlag()
    {
      // Returns no value for the stop flag, unlike the other order types here.
      return null;
    }

    public override string FormatAdditionalProperty( OrderMessageBase baseMessage )
    {
      // Shares the limit type's text, which is built from StopPrice.
      return LimitOrderType.FormatPriceText( baseMessage );
    }

    public override string GetOpenNotificationText( OrderMessageBase baseMessage )
    {
      return FormatStopText( baseMessage );
    }

    public static string FormatStopText( OrderMessageBase pTable )
    {
      string LResult = "";
      // The stop text comes from LimitPrice with the label "stopprice". It is empty when
      // LimitPrice is null or the message has no instrument; otherwise it is "stopprice:", the
      // formatted price, then "; ".
      if( pTable.LimitPrice.HasValue )
      {
        IInstrument LInstr = pTable.Contract;
        double LPrice = (double)pTable.LimitPrice;
        if( LInstr != null )
          LResult += string.Format( "{0}:{1}; ", "stopprice", LInstr.formatPrice( LPrice, true ) );
      }

      return LResult;
    }

    public override void AppendSlErrors( StringBuilder allErrorMessages, int Operation, System.Nullable<com.TalnoNor.Trading.commons.TriggerPrice> SlTriggerPrice )
    {
      // The stop-loss message compares with the stop price; Operation 10001 picks "More" and other
      // values pick "Less".
      if( Operation == 10001 )
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.slMoreStopPrice" ) );
      else
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.slLessStopPrice" ) );
    }

    public override void AppendTpErrors( StringBuilder allErrorMessages, int Operation, System.Nullable<com.TalnoNor.Trading.commons.TriggerPrice> TpTriggerPrice )
    {
      // The take-profit message compares with the limit price instead of the stop price.
      if( Operation == 10001 )
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.tpLessLimitPrice" ) );
      else
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.tpMoreLimitPrice" ) );
    }

    public override OrderTypeBase CreateNew()
    {
      return new StopLimitOrderType();
    }

    public override AlertLevel2 GetPriceKind()
    {
      // Stop and take levels are measured from the stop price.
      return AlertLevel2.StopPrice;
    }
  }
}
