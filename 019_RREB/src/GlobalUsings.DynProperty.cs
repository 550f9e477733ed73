// A setting of a panel's or control's properties, as the panels name it without its namespace.
global using DynProperty = Charting.DynProperty;
