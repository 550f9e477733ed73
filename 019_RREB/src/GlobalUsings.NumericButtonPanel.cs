// the number box with a refresh button of the settings form is AccountLookup.NumericButtonPanel; the
// settings form names it NumericEditorHost.
global using NumericEditorHost = AccountLookup.NumericButtonPanel;
