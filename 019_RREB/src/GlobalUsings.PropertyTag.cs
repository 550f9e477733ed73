// Names that mean Ui3.PropertyTag everywhere in the terminal and are declared nowhere under that name.
global using PropertyTag = Ui3.PropertyTag;
