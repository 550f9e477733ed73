// Names that mean BrushFactory everywhere in the terminal and are declared nowhere under that name.
global using BrushFactory = ChartStyles.BrushFactory;
