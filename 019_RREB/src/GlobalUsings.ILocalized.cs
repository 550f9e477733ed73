// Names that mean ILocalized everywhere in the terminal and are declared nowhere under that name.
global using ILocalized = Infrastructure.ILocalized;
