// The client API's names of the program's quick table and its parts (015 QuickTableControls).
global using ITableColumn = QuickTableControls.QuickTableColumn;
