// Names that mean IMenuSortable everywhere in the terminal and are declared nowhere under that name.
global using IItemFormatter = App.Grid.IMenuSortable;
