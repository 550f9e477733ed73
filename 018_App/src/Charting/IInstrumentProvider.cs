using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace Charting
{
	/// <summary>
	/// Lookups come in Get and Find pairs, each with synchronous and Task-returning forms.
	/// </summary>
	public interface IInstrumentProvider
	{
		event TradeHistory.InstrumentsEventHandler InstrumentChanged;

		Task<OrderTypes.IInstrument> GetInstrumentAsync(InstrumentDescription instrumentDescription);

		OrderTypes.IInstrument GetInstrument(InstrumentDescription instrumentDescription);

		Task<OrderTypes.IInstrument> FindInstrumentAsync(InstrumentDescription instrumentDescription);

		OrderTypes.IInstrument FindInstrument(InstrumentDescription instrumentDescription);

		List<OrderTypes.IInstrument> GetInstrumentsByType(SymbolOptions.SymbolOptions2 lookupInstrumentType);

		bool IsLoaded
		{
			get;
		}

		/// <summary>
		/// Results reach the callback; the bool return is separate from that list.
		/// </summary>
		bool LoadOptionChain(System.Action<List<OrderTypes.IInstrument>> callback, long contractID, OrderTypes.IInstrument baseOptInstrument);

		List<OrderTypes.IInstrument> GetInstrumentsByQuery(MarketDataSource param);

		List<OrderTypes.IInstrument> FindInstrumentsByQuery(MarketDataSource param);

		/// <summary>
		/// Defaults such as generateStrikes = true are compiled into each call site, so changing
		/// one needs callers rebuilt.
		/// </summary>
		List<OrderTypes.IInstrument> SearchInstruments(System.Threading.WaitCallback callback,
			System.Threading.CancellationToken cancellationToken, string filterName = "", List<string> exchanges = null,
			List<LorbeVik.Cache.Instruments.InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, bool OptionMasterLookupMode = false,
			byte? delivery = null);

		OrderTypes.IInstrument GetInstrumentByName(string instrumentName, bool useDisplayName = false);

		OrderTypes.IInstrument GetInstrumentByTradableId(long tradableID, int routeID);

		List<string> GetExchanges();
        App.DataSource.IInstrumentRegistry InstrumentCache { get; }
	}
}
