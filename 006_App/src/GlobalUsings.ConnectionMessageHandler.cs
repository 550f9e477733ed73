// Names the plug-in's files give Connections.ConnectionMessageHandler and that are declared nowhere under that name.
global using VendorMessageHandler = Connections.ConnectionMessageHandler;
