/*
 * Carries the inputs of one profit calculation for PositionCalculator.CalculateProfit: instrument,
 * account, side code, amount, prices, optional swaps and commissions, and product type. Every
 * property has a private setter and only the constructor assigns them, so an instance stays fixed
 * once built.
 */
using com.TalnoNor.Trading.cache;

namespace Trading.Orders
{
	internal class PositionValuationInput
	{
		private IInstrument instrument;

		private Account account;

		private int side;

		private decimal amount;

		private decimal openPrice;

		/// <summary>
		/// Zero here makes CalculateProfit convert the whole profit at the close cross price.
		/// </summary>
		private decimal openCrossPrice;

		private decimal closePrice;

		/// <summary>
		/// If this or commissions is null, CalculateProfit returns null for both account-level
		/// totals rather than treating the value as zero.
		/// </summary>
		private decimal? swaps;

		private decimal? commissions;

		private ProductType productType;

		public IInstrument Instrument
		{
			get
			{
				return instrument;
			}
			private set
			{
				instrument = value;
			}
		}

		public Account Account
		{
			get
			{
				return account;
			}
			private set
			{
				account = value;
			}
		}

		public int Side
		{
			get
			{
				return side;
			}
			private set
			{
				side = value;
			}
		}

		public decimal Amount
		{
			get
			{
				return amount;
			}
			private set
			{
				amount = value;
			}
		}

		public decimal OpenPrice
		{
			get
			{
				return openPrice;
			}
			private set
			{
				openPrice = value;
			}
		}

		public decimal OpenCrossPrice
		{
			get
			{
				return openCrossPrice;
			}
			private set
			{
				openCrossPrice = value;
			}
		}

		public decimal ClosePrice
		{
			get
			{
				return closePrice;
			}
			private set
			{
				closePrice = value;
			}
		}

		public decimal? Swaps
		{
			get
			{
				return swaps;
			}
			private set
			{
				swaps = value;
			}
		}

		public decimal? Commissions
		{
			get
			{
				return commissions;
			}
			private set
			{
				commissions = value;
			}
		}

		public ProductType ProductType
		{
			get
			{
				return productType;
			}
			private set
			{
				productType = value;
			}
		}

		/// <summary>
		/// No argument is checked here. Instrument and account may be null, and CalculateProfit
		/// substitutes defaults for several of those cases.
		/// </summary>
		public PositionValuationInput(IInstrument instrument, Account account, int side, decimal amount, decimal openPrice, decimal openCrossPrice, decimal closePrice, decimal? swaps, decimal? commissions, ProductType productType)
		{
			Instrument = instrument;
			Account = account;
			Side = side;
			Amount = amount;
			OpenPrice = openPrice;
			OpenCrossPrice = openCrossPrice;
			ClosePrice = closePrice;
			Swaps = swaps;
			Commissions = commissions;
			ProductType = productType;
		}
	}
}
