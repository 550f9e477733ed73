/*
 * Looks up trading instruments by description, name, tradable id with route, type or query, and
 * raises InstrumentChanged through the TradeHistory handler type. The Get and Find lookups by
 * description each come in a blocking form and a Task-returning form, and IsLoaded and
 * InstrumentCache expose its state.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace Charting
{
	public interface IInstrumentProvider
	{
		event TradeHistory.InstrumentsEventHandler InstrumentChanged;

		Task<IInstrument> GetInstrumentAsync(InstrumentDescription instrumentDescription);

		IInstrument GetInstrument(InstrumentDescription instrumentDescription);

		Task<IInstrument> FindInstrumentAsync(InstrumentDescription instrumentDescription);

		IInstrument FindInstrument(InstrumentDescription instrumentDescription);

		List<IInstrument> GetInstrumentsByType(SymbolOptions.SymbolOptions2 lookupInstrumentType);

		bool IsLoaded
		{
			get;
		}

		/// <summary>
		/// Returns a bool and hands the loaded instruments to the callback as a List.
		/// </summary>
		bool LoadOptionChain(System.Action<List<IInstrument>> callback, long contractID, IInstrument baseOptInstrument);

		List<IInstrument> GetInstrumentsByQuery(MarketDataSource param);

		List<IInstrument> FindInstrumentsByQuery(MarketDataSource param);

		/// <summary>
		/// Every parameter after the cancellation token is optional, so a caller may pass only a
		/// WaitCallback and a token; generateStrikes defaults to true, the others to an empty
		/// string, false or null.
		/// </summary>
		List<IInstrument> SearchInstruments(System.Threading.WaitCallback callback,
			System.Threading.CancellationToken cancellationToken, string filterName = "", List<string> exchanges = null,
			List<LorbeVik.Cache.Instruments.InstrumentTypeEnum> instrumentTypes = null, bool generateStrikes = true, bool OptionMasterLookupMode = false,
			byte? delivery = null);

		IInstrument GetInstrumentByName(string instrumentName, bool useDisplayName = false);

		IInstrument GetInstrumentByTradableId(long tradableID, int routeID);

		List<string> GetExchanges();
        App.DataSource.IInstrumentRegistry InstrumentCache { get; }
	}
}
