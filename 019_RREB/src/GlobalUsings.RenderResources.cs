// Names that mean RenderResources everywhere in the terminal and are declared nowhere under that name.
global using RenderResources = Infrastructure.RenderResources;
