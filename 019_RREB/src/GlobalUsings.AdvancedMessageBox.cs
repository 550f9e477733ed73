// OrderEntry2.AdvancedMessageBox under its name, for the files that import neither OrderEntry2 nor the older
// OrderEntry.
global using AdvancedMessageBox = OrderEntry2.AdvancedMessageBox;
