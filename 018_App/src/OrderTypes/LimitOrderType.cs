/*
 * Models a limit order for the order-entry form: the base receipt property plus one limit price
 * field, whose clone is configured for the instrument when it is requested. Every price the rest
 * of the program asks for, including the price, both spread bounds and the trigger price, comes
 * from advancedParams.Fee, and the stop price comes from Adjustment. FormatPriceText is public and
 * static so the stop-limit type can reuse the same message text.
 */
using System.Collections;
using App.Messages;
using Charting;

namespace OrderTypes
{
  /// <summary>
  /// Limit order: a single limit price field, sent as price with Adjustment as the stop price.
  /// </summary>
  public class LimitOrderType : OrderTypeBase
  {
    public override int OrderTypeId => 10030;

    public LimitOrderType()
    {
      // The base constructor does nothing, so only this call fills the property list; the override
      // adds the price field after the base receipt property.
      InitProperties();
    }

    protected override void InitProperties()
    {
      base.InitProperties();

      DynProperty LPriceProp = OrderTypeBase.CreatePriceProperty( PricePropertyName );
      // SortIndex 0 replaces the default of 1 from CreatePriceProperty and puts the limit price
      // level with the receipt property in sort order.
      LPriceProp.SortIndex = 0;
      LPriceProp.ControlBinding = ControlBinder.DigitItem;
      Properties.Add( LPriceProp );
    }

    public override DynProperty GetProperty( string key, OrderDetails advancedParams )
    {
      DynProperty LResult = null;
      DynProperty p = DynProperty.FindProperty( Properties, key );
      if( p != null )
      {
        // Work on a clone so that per-request configuration never changes the template kept in
        // Properties.
        LResult = p.Clone();

        if( key == PricePropertyName ) //price
        {
          OrderTypeBase.ConfigurePrice( LResult, advancedParams );
          LResult.LocalizedName = Localization2.Translate( "panel.newOrderEntry.limitPricePanel" );
        }
        else
        {
          // Other known keys go to the base, which looks the key up again and clones it. Unknown
          // keys skip this block and return null below.
          return base.GetProperty( key, advancedParams );
        }
      }

      return LResult;
    }

    public override ArrayList GetDependentProperties( DynProperty modifiedProp, ArrayList allProperties, OrderDetails advancedParams )
    {
      // For this type, changing one field never requires any other field to update.
      return new ArrayList();
    }

    public override decimal GetPrice( OrderDetails advancedParams )
    {
      return advancedParams.Fee;
    }

    public override PriceBounds GetSpreads( OrderDetails advancedParams )
    {
      PriceBounds LResult = new PriceBounds();
      // A limit order has one price level, so both bounds equal Fee and the range has zero width.
      LResult.Low = LResult.High = advancedParams.Fee;

      return LResult;
    }

    public override void GetTriggerPrices( OrderDetails advancedParams, out decimal price, out System.Nullable<decimal> stopPrice )
    {
      price = advancedParams.Fee;
      stopPrice = advancedParams.Adjustment;
    }

    public override string FormatAdditionalProperty( OrderMessageBase baseMessage )
    {
      return FormatPriceText( baseMessage );
    }

    public static string FormatPriceText( OrderMessageBase pTable )
    {
      IInstrument LInstr = pTable.Contract;
      // A missing stop price becomes -1, so the text is just "price" with no value. For example,
      // StopPrice 1.25 with no rounding and no instrument gives "price:1.25; ".
      double LPrice = pTable.StopPrice.HasValue ? pTable.StopPrice.Value : -1;
      string LResult = "price";
      if( LPrice >= 0 )
      {
        if( pTable is App.Messages.OrderRequestMessage message && message.Rounding != null )
        {
          // When a rounding is set, the instrument formatter is bypassed. The custom format keeps
          // at most ten decimals and drops trailing zeros, so 1.2500 prints as 1.25.
          LResult += string.Format( ":{0}; ", string.Format( "{0:0.##########}", LPrice ) );
        }
        else
        {
          LResult += string.Format( ":{0}; ", LInstr != null ? LInstr.formatPrice( LPrice, true ) : LPrice.ToString() );
        }
      }

      return LResult;
    }

    public override void AppendSlErrors( System.Text.StringBuilder allErrorMessages, int Operation, System.Nullable<com.TalnoNor.Trading.commons.TriggerPrice> SlTriggerPrice )
    {
      // Operation 10001 picks the "More" stop-loss message and any other value picks "Less". The
      // trigger argument is not used.
      if( Operation == 10001 )
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.slMoreLimitPrice" ) );
      else
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.slLessLimitPrice" ) );
    }

    public override void AppendTpErrors( System.Text.StringBuilder allErrorMessages, int Operation, System.Nullable<com.TalnoNor.Trading.commons.TriggerPrice> TpTriggerPrice )
    {
      // Uses the same Operation test for take-profit, with the message directions reversed
      // relative to stop-loss.
      if( Operation == 10001 )
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.tpLessLimitPrice" ) );
      else
        allErrorMessages.AppendLine( Localization2.Translate( "general.trading.tpMoreLimitPrice" ) );
    }

    public override AlertLevel2 GetPriceKind()
    {
      return AlertLevel2.LimitPrice;
    }

    public override OrderTypeBase CreateNew()
    {
      return new LimitOrderType();
    }
  }
}
