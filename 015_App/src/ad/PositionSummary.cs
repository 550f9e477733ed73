/*
 * Builds a position snapshot for one instrument and account. Calculate clears every value, then
 * reads lot totals, unrealized profit/loss and average price from the instrument's position
 * totals, and derives long/short flags and a price weighted by working orders. Results live in
 * nullable fields behind read-only properties, so null means the source returned nothing. Each
 * call replaces the previous snapshot; with a null instrument or account everything stays cleared.
 */
using System;

using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using BrokerModels;
using __nace610bb5dc23c8bbc321a66;

namespace ad 
{
    public partial class PositionSummary
    {
      private double? profitLoss;
      private double? averagePrice;
      private double? netQuantity;
      private decimal? buyVolume;
      private decimal? sellVolume;
      private double? marketValue;
      private double? weightedPrice;
      private bool isShort = false;
      private bool isLong = false;
      private Account account;

      public double? ProfitLoss { get { return profitLoss; } }
      public double? AveragePrice { get { return averagePrice; } }
      public double? NetQuantity { get { return netQuantity; } }
      public decimal? BuyVolume { get { return buyVolume; } }
      public decimal? SellVolume { get { return sellVolume; } }
      public double? MarketValue { get { return marketValue; } }
      public double? WeightedPrice { get { return weightedPrice; } }
      public bool IsShort { get { return isShort; } }
      public bool IsLong { get { return isLong; } }
      public PositionSummary(Settings settings) 
      {
        this.settings = settings;
      }

      public Instrument Instrument { get { return instrument; } }
      public Account Account { get { return account; } }

      /// <summary>
      /// Stores the arguments before the null check, so Instrument and Account reflect the last
      /// call even when nothing is computed.
      /// </summary>
      public void Calculate(Instrument instr, Account acc) 
      {
        this.instrument = instr;
        this.account = acc;

        ClearData();

        if (this.instrument == null || this.account == null) {
          return;
        }

        // Falls back to the terminal-wide settings when none were given to the constructor, so the
        // refresh event fires either way.
        if ( settings == null ) {
          ApplicationContext.TerminalContext().GetSettings().RefreshDataNeedEvent();
        }
        else {
          settings.RefreshDataNeedEvent();
        }


        double? quantity;
        var decQuantity = this.instrument.PositionsTotalInfo.GetPositionsTotalLots( this.account.AccountId );
        if ( decQuantity.HasValue ) {
          quantity = (double)decQuantity.Value;
        }
        else {
          quantity = null;
        }

        if ( quantity.HasValue ) {
          this.netQuantity = quantity;
          // Outside FIFO the sign of the net lots decides direction; zero leaves both flags false.
          if ( instrument.TradingPositionType != TradingPositionType.FIFO ) {
            this.isShort = quantity < 0;
            this.isLong = quantity > 0;
          }
          else {
            // Under FIFO, direction comes from buy and sell totals taken as magnitudes, with
            // missing totals counted as zero. With buys 3 and sells 0 the position is long; when
            // both are nonzero neither flag is set. Only this branch fills the volumes.
            decimal? decLong = this.instrument.PositionsTotalInfo.GetBuysTotalLots( this.account.AccountId );
            decimal? decShort = this.instrument.PositionsTotalInfo.GetSellsTotalLots( this.account.AccountId );
            double bl = decLong.HasValue ? Math.Abs((double)decLong.Value) : 0.0;
            double br = decShort.HasValue ? Math.Abs((double)decShort.Value) : 0.0;
            this.isShort = br > 0 && bl == 0;
            this.isLong = bl > 0 && br == 0;
            this.sellVolume = (decimal)br;
            this.buyVolume = (decimal)bl;
          }
        }
        decimal? lots = this.instrument.PositionsTotalInfo.GetPositionsTotalLots( this.account.AccountId );
        if ( lots.HasValue ) {
          decimal ds = lots.Value;
          if ( Utils.OffsetMode == OffsetModeView.INSTRUMENT_POINTS )
                this.averagePrice = (double)ds * this.instrument.PointSize;
          else
                this.averagePrice = (double)ds;
        }
        decimal? decPl = this.instrument.PositionsTotalInfo.GetPositionsTotalUPL( this.account.AccountId );
        if ( decPl.HasValue ) {
          this.profitLoss = (double)decPl.Value;
        }

        decimal? decPrice = this.instrument.PositionsTotalInfo.GetPositionsTotalAveragePrice( this.account );
        if ( decPrice.HasValue ) {
          this.marketValue = (double)decPrice.Value;
        }

        // Skipped for a zero or missing net quantity, which also keeps the division below off
        // zero.
        if ( this.netQuantity.HasValue && this.netQuantity != 0 ) {
          var orders = ((DataCacheBusinessObject)this.account).FDataCache.GetCacheManager().GetOrderCacheExt().GetWorkingOrders( this.instrument, this.account );
          if ( orders?.Count > 0 ) {
            var snk = 0.0;
            foreach ( PositionRecord order in orders ) {
              // Orders whose side is 10000 add leaves quantity times price; all others subtract
              // it.
              snk += (order.GetSide() == 10000 ? 1 : -1) * order.GetLeavesQty() * order.GetPrice();
            }

            // Example: one such order of 2 at 10 gives 20; with net quantity 4 the result is 5. A
            // negative result is discarded as null.
            this.weightedPrice = snk / this.netQuantity;

            if ( this.weightedPrice < 0 ) {
              this.weightedPrice = null;
            }
          }
        }
      }

		    /// <summary>
		    /// Resets every value, so a call that exits early exposes no stale numbers.
		    /// </summary>
		    private void ClearData() 
        {
          profitLoss = null;
          averagePrice = null;
          netQuantity = null;
          buyVolume = null;
          sellVolume = null;
          marketValue = null;
          weightedPrice = null;

          isShort = false;
          isLong = false;
        }
     }
}
