// Names the plug-in's files give Connections.TraceMessageHandler and that are declared nowhere under that name.
global using MessageSndRcvHandler = Connections.TraceMessageHandler;
