// The instrument class the caches create, under the name the panels use for it and for its static formatting helpers
// (CachedInstrument(QuoteCache, DataCache2, InstrumentMessage, tradableId, routeId), FormatPrice ...).
global using InstrumentFormatter = Trading.Orders.CachedInstrument;
