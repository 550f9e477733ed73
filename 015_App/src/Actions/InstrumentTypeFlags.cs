using System;

namespace Actions
{
	/// <summary>
	/// The kinds of instrument a symbol lookup lists (InstrumentSelector.LookupInstrumentType): futures (whose
	/// lookup also offers spreads), stocks (whose lookup also offers options) and combo strategies (portfolio
	/// instruments, offered only with the portfolio right; new ones are added to the list as they come), or all.
	/// </summary>
	[Flags]
	public enum InstrumentTypeFlags
	{
		Future = 1,
		Stock = 2,
		COMBO_STRATEGY = 4,
		All = Future | Stock | COMBO_STRATEGY
	}
}
