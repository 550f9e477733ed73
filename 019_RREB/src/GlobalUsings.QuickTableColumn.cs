// a column of the table control is QuickTableControls.QuickTableColumn; the column comparers name it
// GridColumn.
global using GridColumn = QuickTableControls.QuickTableColumn;
