// the row of the table control is QuickTableControls.TableRow; the files written against the
// QuickTable2 rendering (QuickTables/, out of the build) name it TreeRow.
global using TreeRow = QuickTableControls.TableRow;
