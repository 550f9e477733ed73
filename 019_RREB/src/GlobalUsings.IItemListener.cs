// Names that mean IItemListener everywhere in the terminal and are declared nowhere under that name.
global using IItemListener = AccountSelection.IItemListener;
