using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using InstrumentInfo = Trading.Orders.IInstrument;

namespace TradeApi.Instruments
{
	/// <summary>
	/// Instruments day information.
	/// </summary>
	public sealed partial class DayInfo
	{
		/// <summary>
		/// Open price.
		/// </summary>
		/// <value>The open.</value>
		public double Open
		{
			// Reads straight from the shared day info on every access, so two reads in a row can
			// give different values as quotes arrive.
			get { return instrument.InstrumentDayInfo.GetOpenPrice(account); }
		}

		/// <summary>
		/// High price.
		/// </summary>
		/// <value>The high.</value>
		public double High
		{
			get { return instrument.InstrumentDayInfo.GetHighPrice(account); }
		}

		/// <summary>
		/// Low price.
		/// </summary>
		/// <value>The low.</value>
		public double Low
		{
			get { return instrument.InstrumentDayInfo.GetLowPrice(account); }
		}

		/// <summary>
		/// Instrument name.
		/// </summary>
		/// <value>The instrument.</value>
		public string Instrument
		{
			get { return instrument.DisplayName; }
		}

		/// <summary>
		/// Last BBO.
		/// </summary>
		/// <value>The last B.</value>
		public Quotes.BBO LastBBO
		{
			get
			{
				// Returns null rather than an empty BBO when no quote has arrived yet, so callers
				// must check for null.
				if (instrument.LastQuote == null)
					return null;

				return new Quotes.BBO(instrument, instrument.LastQuote);
			}
		}

		/// <summary>
		/// Last trade.
		/// </summary>
		/// <value>The last T.</value>
		public Quotes.Trade LastTrade
		{
			get
			{
				// Taken from the account's quote cache rather than from the instrument, so it
				// reflects the account that was current when this object was built.
				var tr = TradeHistory.TradeApplication.Instance.TradeManager.GetQuoteCache(account.DataCache.RouteName)?.GetLastTrade(instrument.InstrumentDescription);

				if (tr == null)
					return null;

				return new Quotes.Trade(instrument, tr);
			}
		}

		/// <summary>
		/// Prev close.
		/// </summary>
		/// <value>The close.</value>
		public double PrevClose
		{
			get { return instrument.InstrumentDayInfo.GetPrevClosePrice(account); }
		}

		/// <summary>
		/// Change of instrument.
		/// </summary>
		/// <value>The ticks.</value>
		public long Ticks
		{
			get { return instrument.InstrumentDayInfo.CurrentTickCount; }
		}

		/// <summary>
		/// Last message time.
		/// </summary>
		/// <value>The last time.</value>
		public DateTime LastTimeUtc
		{
			get { return instrument.Level1.getLastMessageTime; }
		}

		/// <summary>
		/// Last price.
		/// </summary>
		/// <value>The last.</value>
		public double Last
		{
			get { return instrument.Level1.getLastPrice(account); }
		}

		/// <summary>
		/// Last trade size.
		/// </summary>
		/// <value>The last size.</value>
		public double LastSize
		{
			get { return instrument.Level1.getLastSize(false); }
		}

		/// <summary>
		/// Ask price.
		/// </summary>
		/// <value>The ask.</value>
		public double Ask
		{
			get { return instrument.Level1.getAsk(account); }
		}

		/// <summary>
		/// Ask size.
		/// </summary>
		/// <value>The size of the ask.</value>
		public double AskSize
		{
			get { return instrument.Level1.getAskSize(false); }
		}

		/// <summary>
		/// Bid price.
		/// </summary>
		/// <value>The bid.</value>
		public double Bid
		{
			get { return instrument.Level1.getBid(account); }
		}

		/// <summary>
		/// Bid size.
		/// </summary>
		/// <value>The size of the bid.</value>
		public double BidSize
		{
			get { return instrument.Level1.getBidSize(false); }
		}

		/// <summary>
		/// Change price.
		/// </summary>
		/// <value>The change.</value>
		public double Change
		{
			get
			{
				var res = instrument.Level1.getChange(account);
				// A missing change is reported as NaN, not zero; compare with double.IsNaN, since
				// NaN never equals itself.
				if (!res.HasValue)
					return Double.NaN;

				return res.Value;
			}
		}

		/// <summary>
		/// Indicative auction volume.
		/// </summary>
		/// <value>The match volume.</value>
		public double MatchVolume
		{
			get { return instrument.Level1.getIndicativeAuctionVolume(false); }
		}

		/// <summary>
		/// Total volume.
		/// </summary>
		/// <value>The volume.</value>
		public double Volume
		{
			get { return instrument.InstrumentDayInfo.CurrentVolume; }
		}

		/// <summary>
		/// Settlement price.
		/// </summary>
		/// <value>The settlement price.</value>
		public double SettlementPrice
		{
			get
			{
				// A settlement price that fails the instrument's check is reported as NaN; the
				// value is read a second time below, so it can differ from the one just checked.
				if (!Level1Calculator.CheckSettlementPrice(instrument, instrument.InstrumentDayInfo.SettlementPrice))
					return Double.NaN;
				return instrument.InstrumentDayInfo.SettlementPrice;
			}
		}

		/// <summary>
		/// Settlement past price.
		/// </summary>
		/// <value>The past settlement price.</value>
		public double PastSettlementPrice
		{
			get
			{
				// Same rule as SettlementPrice: a past settlement that fails the check becomes
				// NaN.
				if (!Level1Calculator.CheckSettlementPrice(instrument, instrument.InstrumentDayInfo.PrevSettlementPrice))
					return Double.NaN;
				return instrument.InstrumentDayInfo.PrevSettlementPrice;
			}
		}

		/// <summary>
		/// Ind auction price.
		/// </summary>
		/// <value>The ind auction price.</value>
		public double IndAuctionPrice
		{
			get { return instrument.Level1.getIndicativeAuctionPrice; }
		}

		/// <summary>
		/// Open Interest.
		/// </summary>
		/// <value>The open interest.</value>
		public double OpenInterest
		{
			get { return instrument.InstrumentDayInfo.OpenInterest; }
		}

		internal DayInfo(InstrumentInfo instrument)
		{
			this.instrument = instrument;

			// The account is fixed at construction; if the current account changes later, the
			// account-priced values still use this one.
			account = TradeHistory.TradeApplication.Instance?.Session?.SelectedAccount;
		}

		Account account;

		readonly InstrumentInfo instrument;
	}
}
