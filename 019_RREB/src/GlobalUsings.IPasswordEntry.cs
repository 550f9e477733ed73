// The controls translated with their container name this interface without its namespace (OrderEntry2).
global using IPasswordEntry = OrderEntry2.IPasswordEntry;
