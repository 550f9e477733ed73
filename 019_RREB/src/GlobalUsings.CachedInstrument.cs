// The instrument class the caches create, as the panels name it without its namespace.
global using CachedInstrument = Trading.Orders.CachedInstrument;
