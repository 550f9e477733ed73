// Names that mean IRefreshable everywhere in the terminal and are declared nowhere under that name.
global using IRefreshable = Resources.IRefreshable;
