// Names that mean PropertyItem everywhere in the terminal and are declared nowhere under that name.
global using PropertyItem = ChartStyles.PropertyItem;
