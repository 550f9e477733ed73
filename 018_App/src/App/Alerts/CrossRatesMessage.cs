/*
 * Cross-rate messages and the data they carry. CrossRatesMessage holds an array of
 * base/quote/price CrossRate entries; every constructor chains to the parameterless one, so Code
 * is set before the array is filled. CrossRatePlanEntry pairs a type id and formula with an array
 * of markups and exposes the type id as its IHasRank rank.
 */
using com.TalnoNor.Trading.message;
using CommonLib;
using OrderTypes;


namespace App.Alerts
{
	public class CrossRatesMessage : Message
	{
		public CrossRate[] CrossRates;
		public AlertLevel Level;
		/// <summary>
		/// Which rates the message carries (mid, bid or ask); the cross-rate cache files them by it.
		/// </summary>
		public com.TalnoNor.Trading.cache.AlertLevel CrossType;

		/// <summary>
		/// Rates is just another name for CrossRates and returns the same array instance.
		/// </summary>
		public CrossRate[] Rates => CrossRates;

		public CrossRatesMessage()
		{
			this.Code = 87;
		}

		public CrossRatesMessage(CrossRate[] crossRates) : this()
		{
			this.CrossRates = crossRates;
		}

		public CrossRatesMessage(CrossRate crossRate) : this()
		{
			this.CrossRates = new CrossRate[]{crossRate};
		}		
		
		/// <summary>
		/// Wraps one rate in a one-element array; for ("EUR", "USD", 1.1) the message holds a
		/// single rate that prints as EUR/USD=1.1.
		/// </summary>
		public CrossRatesMessage(string exp1, string exp2, double price) : this()
		{
			CrossRate cross = new CrossRate();
			cross.Base = exp1;
			cross.Quote = exp2;
			cross.Price = price;
			this.CrossRates = new CrossRate[]{cross};
		}
	}

	public class CrossRate
	{
		public string Base;
		public string Quote;
		public double Price;		

		public override string ToString()
		{
			// Price.ToString() uses the current culture, so 1.1 may print as 1,1.
			return Base+"/"+Quote+"="+Price.ToString();
		}
	}

	public class CrossRatePlanEntry : IHasRank
	{		
		public readonly int TypeId;
		public int Formula;
		/// <summary>
		/// Markups is readonly only as a reference; the array's elements can still be changed.
		/// </summary>
		public readonly CrossRate[] Markups;

		public CrossRatePlanEntry(int typeId, int formula, CrossRate[] markups)
		{
			TypeId = typeId;			
			Formula = formula;
			Markups = markups;
		}

		public override string ToString()
		{
			return TypeId.ToString();
		}

		/// <summary>
		/// Explicit implementation, so Rank is reached only through an IHasRank reference.
		/// </summary>
		int IHasRank.Rank => TypeId;
	}
}
