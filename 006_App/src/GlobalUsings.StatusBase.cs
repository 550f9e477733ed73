// Names the plug-in's files give Connections.StatusBase and that are declared nowhere under that name.
global using ConnectResult = Connections.StatusBase;
