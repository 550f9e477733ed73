using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace Trading.Orders
{
	/// <summary>
	/// The basket as the portfolio editor edits it: a new member gets the weight 1, setting a weight
	/// replaces the member's weight (both announce the changed formula, as AddInstrument does).
	/// </summary>
	public abstract partial class SyntheticBasket : Instruments2.IPortfolioEditor
	{
		public List<InstrumentDescription> GetInstrumentDescriptions()
		{
			return Instruments;
		}

		public bool AddInstrument(InstrumentDescription instrument)
		{
			return AddInstrument(instrument, 1d);
		}

		public void SetWeight(InstrumentDescription instrument, double weight)
		{
			AddInstrument(instrument, weight);
		}

		/// <summary>The basket's changes (FormulaChanged and SymbolsChanged) under one subscription.</summary>
		public void AddUpdateHandler(CompletedHandler handler)
		{
			FormulaChanged += handler;
			SymbolsChanged += handler;
		}

		public void RemoveUpdateHandler(CompletedHandler handler)
		{
			FormulaChanged -= handler;
			SymbolsChanged -= handler;
		}
	}
}
