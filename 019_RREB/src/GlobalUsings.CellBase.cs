// Names that mean CellBase everywhere in the terminal and are declared nowhere under that name.
global using CellBase = Infrastructure.CellBase;
