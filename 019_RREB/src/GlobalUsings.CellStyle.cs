// how a table cell is drawn and edited is QuickTableControls.CellStyle; the files written against the
// QuickTable2 rendering (QuickTables/, out of the build) name it CellFormat.
global using CellFormat = QuickTableControls.CellStyle;
