// Names the plug-in's files give Connections.ParamsBase and that are declared nowhere under that name.
global using ConnectParams = Connections.ParamsBase;
