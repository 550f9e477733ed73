// Names that mean GuidFactory everywhere in the terminal and are declared nowhere under that name.
global using GuidFactory = Infrastructure.GuidFactory;
