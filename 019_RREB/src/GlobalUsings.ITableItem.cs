// ITableItem2.ITableItem under the name the terminal's files use without its namespace.
global using ITableItem = ITableItem2.ITableItem;
