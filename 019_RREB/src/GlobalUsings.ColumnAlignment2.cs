// AccountSelection.ColumnAlignment2 under its name, for the files that do not import its namespace.
global using ColumnAlignment2 = AccountSelection.ColumnAlignment2;
