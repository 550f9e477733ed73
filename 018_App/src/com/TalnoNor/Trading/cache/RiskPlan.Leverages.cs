using System;
using System.Collections.Generic;
using System.Linq;

namespace com.TalnoNor.Trading.cache
{
	/// <summary>
	/// The leverages a leveraged plan offers: one per initial margin tier of the account's plan, the tier's
	/// reciprocal rounded to a whole number (as the account figures turn a margin rate into a leverage: 0.02
	/// gives 50). Tiers without a margin give none.
	/// </summary>
	public partial class RiskPlan
	{
		/// <summary>
		/// distinct: each leverage once, in tier order (the order entries offer them as choices); otherwise one
		/// per tier (the instrument details list the tiers).
		/// </summary>
		public static List<short> GetLeverages(Account account, IInstrument instrument, ProductType productType, bool distinct)
		{
			List<double> tiers = GetInitMargin(account, instrument, productType);
			List<short> leverages = new List<short>();
			if (tiers == null)
				return leverages;
			foreach (double margin in tiers)
			{
				if (double.IsNaN(margin) || margin <= 0.0)
					continue;
				double leverage = Math.Round(1.0 / margin);
				leverages.Add((short)Math.Min(short.MaxValue, leverage));
			}
			return distinct ? leverages.Distinct().ToList() : leverages;
		}

		public static List<short> GetLeverages(Account account, IInstrument instrument, ProductType productType) => GetLeverages(account, instrument, productType, false);
	}
}
