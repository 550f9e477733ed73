// Names that mean IPropertyProvider everywhere in the terminal and are declared nowhere under that name.
global using IPropertyProvider = Resources.IPropertyProvider;
