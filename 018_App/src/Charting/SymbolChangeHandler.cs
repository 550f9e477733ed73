/*
 * Callback given the sender, then the new instrument, then the old one.
 */
namespace Charting
{
	public delegate void SymbolChangeHandler(object sender, IInstrument newSymbol, IInstrument oldSymbol);
}
