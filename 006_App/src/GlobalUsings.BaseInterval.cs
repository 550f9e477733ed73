// Names the plug-in's files give Charting3.BaseInterval and that are declared nowhere under that name.
global using HistoryItem = Charting3.BaseInterval;
// The bar the history loaders build from the server's ticks (time, values, period, index: BaseInterval's own
// constructor) under the names the history request path gives it; tick bars carry the ask volume (QuoteBar).
global using HistoryBar = Charting3.BaseInterval;
global using HistoryBarItem = Charting3.BaseInterval;
global using HistoryBarItemExtended = Charting3.QuoteBar;
