// the table control of 015 is QuickTableControls.QuickTable; QuickTable2 (QuickTables/,
// out of the build: 015_App/left-out.props) is another rendering of the same control.
global using QuickTable2 = QuickTableControls.QuickTable;
