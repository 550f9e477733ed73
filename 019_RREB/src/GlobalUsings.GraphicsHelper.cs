// Names that mean GraphicsHelper everywhere in the terminal and are declared nowhere under that name.
global using GraphicsHelper = Assets.GraphicsHelper;
