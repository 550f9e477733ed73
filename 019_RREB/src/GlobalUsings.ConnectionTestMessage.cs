// The connection test request (Connections.ConnectionTestMessage) under the hashed name the connection manager makes it by.
global using __ndd858741fde661494cb5aa66 = Connections.ConnectionTestMessage;
