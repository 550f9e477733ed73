// Names the plug-in's files give Connections.OrderResult and that are declared nowhere under that name.
global using OrderResult = Connections.OrderResult;
