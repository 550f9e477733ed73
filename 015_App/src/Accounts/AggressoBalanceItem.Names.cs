using com.TalnoNor.Trading.cache;

namespace Accounts
{
	/// <summary>
	/// What the aggressor balance panel reads of a row under its hashed names: the index of the percentage
	/// column (its bars show that value with " %") and of the quantity column (the balance bar), and the row's statistic data, which the panel replaces
	/// with fresh data keeping the row's check state.
	/// </summary>
	public partial class AggressoBalanceItem
	{
		public static int aofs = 2;

		/// <summary>The index of the quantity column: the balance bar shows it, scaled between the source's smallest
		/// and largest quantity.</summary>
		public static int aoft = 4;

		public InstrumentStatisticData aofu
		{
			get { return statisticData; }
			set { statisticData = value; }
		}
	}
}
