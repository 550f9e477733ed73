using System;
using com.TalnoNor.Trading.cache;

namespace OrderTypes
{
	/// <summary>
	/// The positions panels' names for a position. No position message here carries a transaction id, an
	/// order reason or a portfolio of its own, so the transaction grouping is empty, the reason 0 and the
	/// position's portfolio is its account; a position may be closed with others.
	/// </summary>
	public partial class Position2
	{
		/// <summary>A position of a transaction whose amount is 0 now.</summary>
		public bool IsTransactionalPosition() => Amount == 0;

		public string GetTransID() => string.Empty;

		public bool GetOriginator() => false;

		public bool IsMultiCloseEnabled() => true;

		/// <summary>The instrument is a share (an equity).</summary>
		public bool IsShare() => Instrument != null && Instrument.InstrType == LorbeVik.Cache.Instruments.InstrumentTypeEnum.EQUITIES;

		/// <summary>The instrument's numeric security id (its tradable id read as a number; 0 when it is not one).</summary>
		public long SecurityId() => long.TryParse(Instrument?.TradableId, out long id) ? id : 0;

		/// <summary>The amount cannot be exercised: it is not a whole number of contracts above 0.</summary>
		public bool CheckAmount() => !(Amount > 0 && Amount == Math.Floor(Amount));

		public string FormattedShortName() => global::Trading.Orders.CachedInstrument.FormatName(Instrument?.ShortName);

		/// <summary>The kind of order that opened the position (10000 break-even, 10001 trailing stop loss); none is known: 0.</summary>
		public int getOrderReason() => 0;

		/// <summary>The scale of an instrument's amount in the exposure (no instrument here scales it: 1).</summary>
		public static double GetSlideCoefficient(global::Trading.Orders.IInstrument instrument) => 1.0;

		/// <summary>A current price is known.</summary>
		public bool HasPrice
		{
			get
			{
				double price = GetCurrentPrice();
				return !double.IsNaN(price) && price != 0;
			}
		}

		/// <summary>The open P/L in the instrument's currency, and after the fees (null while no price is known).</summary>
		public double UnrealizedPL(bool admin) => GetOpenValue(false);

		public double? UnrealizedPLAfterClose(bool admin) => HasPrice ? GetNetProfit(false) : null;

		public string BaseCurrency() => Instrument?.Exp1;

		public string CounterCurrency() => Instrument?.Exp2;

		/// <summary>The fee of closing the position in the base / counter currency; no closing fee is estimated here (0).</summary>
		public double GetBaseCloseExposure() => 0;

		public double GetCounterCloseExposure() => 0;
	}
}
