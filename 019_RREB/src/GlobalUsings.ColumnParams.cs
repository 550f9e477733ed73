// Names that mean ColumnParams everywhere in the terminal and are declared nowhere under that name.
global using ColumnParams = AccountSelection.ColumnParams;
