// Names the plug-in's files give Connections.TerminalMessage and that are declared nowhere under that name.
global using VendorMessageBase = Connections.TerminalMessage;
