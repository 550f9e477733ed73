// Names that mean ColumnAlignment2 everywhere in the terminal and are declared nowhere under that name.
global using ColumnAlignment2 = AccountSelection.ColumnAlignment2;
global using ColumnFormat = AccountSelection.ColumnAlignment2;
