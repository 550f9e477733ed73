// Names that mean ColumnAlignment everywhere in the terminal and are declared nowhere under that name.
global using ColumnAlignment = AccountSelection.ColumnAlignment;
