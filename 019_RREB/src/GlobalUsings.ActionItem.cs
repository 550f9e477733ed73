// A command of the terminal's menus and toolbars is AccountLookup.RibbonCommand (the plug-in menu slots and the
// Actions catalogue name it ActionItem, declared nowhere under that name).
global using ActionItem = AccountLookup.RibbonCommand;
