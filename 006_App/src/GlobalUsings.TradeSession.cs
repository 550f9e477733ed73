// Names the plug-in's files give Connections.TradeSession and that are declared nowhere under that name.
global using IVendorBase = Connections.TradeSession;
