// the main window of the terminal is Screens.MainForm (PLAN.md); files outside Screens name it MainForm
// without its namespace.
global using MainForm = Screens.MainForm;
