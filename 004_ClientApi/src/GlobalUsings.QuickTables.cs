// The client API's names of the program's quick table and its parts (015 QuickTableControls).
global using IQuickTable = QuickTableControls.QuickTable;
global using ITableColumn = QuickTableControls.QuickTableColumn;
global using ITableRow = QuickTableControls.TableRow;
global using ITableCell = QuickTableControls.QuickTableCell;
global using IGroupRow = QuickTableControls.GroupRow;
