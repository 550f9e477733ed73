// Names the plug-in's files give Connections.ConnectionEndpoint and that are declared nowhere under that name.
global using IVendorStream = Connections.ConnectionEndpoint;
