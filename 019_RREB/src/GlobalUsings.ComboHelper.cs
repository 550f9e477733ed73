// The UI helper (the main form's UI thread, combo-box selection) as the order entry and the panels
// name it, declared nowhere under that name.
global using ComboHelper = Bindings2.ComboBoxHelper;
