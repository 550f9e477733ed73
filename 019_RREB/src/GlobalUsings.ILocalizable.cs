// Charting.ILocalizable under its name, for the files that do not import its namespace.
global using ILocalizable = Charting.ILocalizable;
