/*
 * Models a market order, which has no price field of its own: its form holds only the base receipt
 * property. Its prices come from the instrument's latest quote or from OrderDetails values.
 * GetSpreads and GetPriceValue read the bid and ask spreads for the trading account and choose the
 * side from advancedParams.Quantity. GetTriggerPrices starts from Ratio and may replace it with a
 * quote price before rounding. Portfolio instruments are accepted here even though the base
 * availability check rejects them, and the error helpers choose messages by trigger price side.
 */
using System;
using App.Messages;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using TradeHistory;
using System.Collections;
using System.Text;

namespace OrderTypes
{
  /// <summary>
  /// Рыночный ордер
  /// </summary>
  public class MarketOrderType : OrderTypeBase
  {
    /// <summary>
    /// Код типа ордера
    /// </summary>
    public override int OrderTypeId => 10031;

    public MarketOrderType()
    {
      // InitProperties is not overridden here, so only the base receipt property is added.
      InitProperties();
    }

    public override ArrayList GetDependentProperties( DynProperty modifiedProp, ArrayList allProperties, OrderDetails advancedParams )
    {
      return new ArrayList();
    }

    public override bool IsAvailable( OrderDetails advancedParams )
    {
      // This check must come before the base call, because the base rejects portfolio instruments
      // outright.
      if( advancedParams.Request is Trading.Orders.PortfolioInstrument )
        return true;

      return base.IsAvailable( advancedParams );
    }

    public override decimal GetPrice( OrderDetails advancedParams )
    {
      // Before confirmation the price is Commission; after confirmation it is Margin.
      if( !advancedParams.IsConfirmed )
        return advancedParams.Commission;

      return advancedParams.Margin;
    }

    public override PriceBounds GetSpreads( OrderDetails advancedParams )
    {
      PriceBounds LResult = new PriceBounds();

      //Используется для шагоэквивалентного перетаскивания от котировки
      com.TalnoNor.Trading.message.Quote1Message q = advancedParams.Request?.GetLastValidQuote( OrderTypeId );
      // With no valid quote, or with a Quantity other than 10000 or 10001, the bounds are returned
      // as constructed.
      if( q != null )
      {
        double ask = 0, bid = 0;

        if( advancedParams.Quantity == 10000 )
        {
          // For Quantity 10000, the high bound defaults to the ask spread and the low bound to the
          // bid spread. A take-profit trigger of Bid, or a stop trigger of Ask, swaps in the other
          // side for that bound.
          ask = advancedParams.TakeProfitTrigger == TriggerPrice.Bid ? q.BidSpread( advancedParams.TradingAccount, advancedParams.Request ) : q.AskSpread( advancedParams.TradingAccount, advancedParams.Request );
          bid = advancedParams.StopTrigger == TriggerPrice.Ask ? q.AskSpread( advancedParams.TradingAccount, advancedParams.Request ) : q.BidSpread( advancedParams.TradingAccount, advancedParams.Request );
          LResult.High = (decimal)Utils.ValueOrDefault( ask, 0 );
          LResult.Low = (decimal)Utils.ValueOrDefault( bid, 0 );
        }
        else if( advancedParams.Quantity == 10001 )
        {
          // For 10001 the defaults are the opposite sides: high uses the bid unless the
          // take-profit trigger is Ask, and low uses the ask unless the stop trigger is Bid.
          ask = advancedParams.TakeProfitTrigger == TriggerPrice.Ask ? q.AskSpread( advancedParams.TradingAccount, advancedParams.Request ) : q.BidSpread( advancedParams.TradingAccount, advancedParams.Request );
          bid = advancedParams.StopTrigger == TriggerPrice.Bid ? q.BidSpread( advancedParams.TradingAccount, advancedParams.Request ) : q.AskSpread( advancedParams.TradingAccount, advancedParams.Request );
          LResult.High = (decimal)Utils.ValueOrDefault( ask, 0 );
          LResult.Low = (decimal)Utils.ValueOrDefault( bid, 0 );
        }
      }

      return LResult;
    }

    public override void GetTriggerPrices( OrderDetails advancedParams, out decimal price, out Nullable<decimal> stopPrice )
    {
      // Ratio remains the price when the order is not hedged or when no market quote exists.
      price = (decimal)advancedParams.Ratio;

      try
      {
        if( advancedParams.IsHedged )
        {
          Account account = advancedParams.TradingAccount;
          IInstrument instrument = advancedParams.Request;

          com.TalnoNor.Trading.message.Quote1Message q = instrument?.GetLastQuote( QuoteValid.ValidForMarket );

          if( q != null )
          {
            // Quantity 10000 takes the ask spread; any other value takes the bid spread.
            price = (decimal)( advancedParams.Quantity == 10000 ? q.AskSpread( account, instrument ) : q.BidSpread( account, instrument ) );
          }
        }

        if( advancedParams.Request != null )
        {
          // Rounding applies to whichever price was chosen, so the Ratio fallback is rounded as
          // well as a quote price.
          price = advancedParams.Request.RoundPriceToNearestPointSize( (double)price );
        }
      }
      catch { }

      // Any exception above is swallowed, which leaves price at the last value assigned before it
      // and possibly unrounded. Market orders never send a stop price.
      stopPrice = null;
    }

    public override string FormatAdditionalProperty( OrderMessageBase baseMessage )
    {
      IInstrument LInstr = baseMessage.Contract;
      // A missing stop price becomes NaN, and the text then reads "AdditionalProperty.price:-; ".
      double LPrice = baseMessage.StopPrice.GetValueOrDefault( double.NaN );
      string LResult = "AdditionalProperty.price";
      if( !double.IsNaN( LPrice ) )
      {
        if( baseMessage is App.Messages.OrderRequestMessage message && message.Rounding != null )
        {
          // Messages with a rounding set use up to ten raw decimals instead of the instrument format.
          LResult += string.Format( ":{0}; ", string.Format( "{0:0.##########}", LPrice ) );
        }
        else
        {
          // Without a rounding, the instrument formats the price. With no instrument the plain
          // double string is used, so 1.5 gives "AdditionalProperty.price:1.5; ".
          LResult += string.Format( ":{0}; ", LInstr != null ? LInstr.formatPrice( LPrice, true ) : LPrice.ToString() );
        }
      }
      else
      {
        LResult += string.Format( ":{0}; ", "-" );
      }
      return LResult;
    }

    public override double GetPriceValue( OrderDetails advParams )
    {
      IInstrument instrument = advParams.Request;
      // Unlike GetSpreads, this uses the last quote valid for market orders, not the quote
      // GetLastValidQuote returns for this order type id.
      Quote1Message LQuote = instrument?.GetLastQuote( QuoteValid.ValidForMarket );

      if( LQuote == null )
        return double.NaN;

      // Quantity 10001 reads the bid spread; any other value reads the ask spread.
      if( advParams.Quantity == 10001 )
      {
        double price = LQuote.BidSpread( advParams.TradingAccount, instrument );

        // The NaN check must come before the cast, because converting NaN from double to decimal
        // throws OverflowException.
        if( double.IsNaN( price ) )
          return double.NaN;

        return (double)(decimal)price;
      }
      else
      {
        double price = LQuote.AskSpread( advParams.TradingAccount, instrument );
        if( double.IsNaN( price ) )
          return double.NaN;

        return (double)(decimal)price;
      }
    }

    public override void AppendSlErrors( StringBuilder allErrorMessages, int Operation, Nullable<TriggerPrice> SlTriggerPrice )
    {
      // When a trigger side is given, the message names that side. Operation 10001 uses the "More"
      // messages and other values use the "Less" ones.
      if( SlTriggerPrice != null )
      {
        if( Operation == 10001 )
          allErrorMessages.AppendLine( SlTriggerPrice.Value == TriggerPrice.Ask ? Localization2.Translate( "general.trading.slMoreAsk" ) : Localization2.Translate( "general.trading.slMoreBid" ) );
        else
          allErrorMessages.AppendLine( SlTriggerPrice.Value == TriggerPrice.Bid ? Localization2.Translate( "general.trading.slLessBid" ) : Localization2.Translate( "general.trading.slLessAsk" ) );
      }
      else
      {
        // With no trigger side, the defaults are ask for 10001 and bid for any other value.
        if( Operation == 10001 )
          allErrorMessages.AppendLine( Localization2.Translate( "general.trading.slMoreAsk" ) );
        else
          allErrorMessages.AppendLine( Localization2.Translate( "general.trading.slLessBid" ) );
      }
    }

    public override void AppendTpErrors( StringBuilder allErrorMessages, int Operation, Nullable<TriggerPrice> TpTriggerPrice )
    {
      if( TpTriggerPrice != null )
      {
        // Mirrors the stop-loss logic, using "Less" for 10001 and "More" for any other value.
        if( Operation == 10001 )
          allErrorMessages.AppendLine( TpTriggerPrice.Value == TriggerPrice.Ask ? Localization2.Translate( "general.trading.tpLessAsk" ) : Localization2.Translate( "general.trading.tpLessBid" ) );
        else
          allErrorMessages.AppendLine( TpTriggerPrice.Value == TriggerPrice.Bid ? Localization2.Translate( "general.trading.tpMoreBid" ) : Localization2.Translate( "general.trading.tpMoreAsk" ) );
      }
      else
      {
        // With no trigger side, the defaults are ask for 10001 and bid otherwise.
        if( Operation == 10001 )
          allErrorMessages.AppendLine( Localization2.Translate( "general.trading.tpLessAsk" ) );
        else
          allErrorMessages.AppendLine( Localization2.Translate( "general.trading.tpMoreBid" ) );
      }
    }
    public override OrderTypeBase CreateNew()
    {
      return new MarketOrderType();
    }
  }
}
