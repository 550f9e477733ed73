using System.Runtime.CompilerServices;

// The tests and the trading-server stand-in use the plug-in's own codec and messages.
[assembly: InternalsVisibleTo("Tests")]
[assembly: InternalsVisibleTo("TradeServer")]
