/*
 * Info bar entry for one instrument. Its text is the display name of the matching loaded
 * instrument, or null when the application, its stores or the instrument are not available.
 */
using System;
using LorbeVik.Cache.Instruments;

namespace Trading.Orders
{
	public class SymbolInfoBarItem : InfoBarItem
	{
		public readonly InstrumentDescription Instrument;
		
		public SymbolInfoBarItem(int sortIndex, InstrumentDescription instrDescr) : base(sortIndex)
		{
			Instrument = instrDescr;
			Update();
		}

		public override InfoBarItem GetCopy()
		{
			// The copy shares the same Instrument reference; Update runs in its constructor, then
			// the copied DisplayText replaces that result.
			return new SymbolInfoBarItem(SortIndex, Instrument) {DisplayText = DisplayText};
		}

		public override void Update()
		{
			DisplayText = TradeHistory.TradeApplication.Instance?.TradeManager?.PortfolioStore?.FindLoadedInstrument(Instrument)?.DisplayName; 
		}
	}
}
