// Names the plug-in's files give Connections.IQuoteSession and that are declared nowhere under that name.
global using IQuoteStream = Connections.IQuoteSession;
