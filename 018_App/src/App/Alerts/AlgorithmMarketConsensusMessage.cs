/*
 * Algorithm message with two lists of InstrumentRoute, buyers and sellers, each starting empty.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using Algorithms;


namespace App.Alerts
{
	public class AlgorithmMarketConsensusMessage : AlgorithmBaseMessage
	{
		private List<InstrumentRoute> buyers = new List<InstrumentRoute>();
		private List<InstrumentRoute> sellers = new List<InstrumentRoute>();
		public List<InstrumentRoute> Buyers
		{
			get => this.buyers;
			set => this.buyers = value;
		}

		public List<InstrumentRoute> Sellers
		{
			get => this.sellers;
			set => this.sellers = value;
		}

		/// <summary>The consensus panel's "top long" and "top short" tables (Buyers / Sellers).</summary>
		public List<InstrumentRoute> GetLongEntries() => Buyers;

		/// <summary>
		/// GetLongEntries and GetShortEntries return the very same list objects as Buyers and
		/// Sellers, not copies, so adding through one shows in the other. Replacing a list through
		/// its setter also changes what these methods return.
		/// </summary>
		public List<InstrumentRoute> GetShortEntries() => Sellers;

		public AlgorithmMarketConsensusMessage()
		{
			this.Code = CODE_SELVIFEN_ALGORITHM_MARKET_CONSENSUNS_MESSAGE;
		}
	}
}
