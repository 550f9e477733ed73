/*
 * Callback signature that takes a sender and a list of instrument descriptions.
 */
using System.Collections.Generic;
using LorbeVik.Cache.Instruments;

namespace TradeHistory
{
	public delegate void FavoritesHandler(object sender, List<InstrumentDescription> e);
}
