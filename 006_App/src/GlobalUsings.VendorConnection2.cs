// Names the plug-in's files give Connections.VendorConnection2 and that are declared nowhere under that name.
global using IHistoryProvider = Connections.VendorConnection2;
