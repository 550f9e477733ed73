// Names that mean Connections.VendorConnection (one connection of the connection list: its login, state, vendor)
// everywhere in the terminal and are declared nowhere under that name.
global using ClientConnection = Connections.VendorConnection;
