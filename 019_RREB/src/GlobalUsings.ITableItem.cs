// Names that mean ITableItem everywhere in the terminal and are declared nowhere under that name.
global using ITableItem = ITableItem2.ITableItem;
global using GridItem = ITableItem2.ITableItem;
