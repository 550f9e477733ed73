// Names that mean ColorPair everywhere in the terminal and are declared nowhere under that name.
global using ColorPair = Charting.ColorPair;
