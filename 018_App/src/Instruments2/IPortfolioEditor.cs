using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace Instruments2
{
	/// <summary>
	/// The editing side of a user portfolio (a synthetic basket of weighted instruments) as the
	/// portfolio editor uses it: its members, adding and removing one, setting a member's weight, and
	/// rebuilding the portfolio instrument after the edits.
	/// </summary>
	public interface IPortfolioEditor
	{
		List<InstrumentDescription> GetInstrumentDescriptions();

		bool AddInstrument(InstrumentDescription instrument);

		void RemoveInstrument(InstrumentDescription instrument);

		void SetWeight(InstrumentDescription instrument, double weight);

		void Create();

		/// <summary>A handler called whenever the basket changes (its formula or its symbols), as a watchlist row re-reads it.</summary>
		void AddUpdateHandler(global::Trading.Orders.CompletedHandler handler);

		void RemoveUpdateHandler(global::Trading.Orders.CompletedHandler handler);
	}
}
