// Names that mean AccountLookup.ActionEventHandler everywhere in the terminal and are declared nowhere under that name.
global using ButtonEventHandler = AccountLookup.ActionEventHandler;
