// Names that mean DefaultPage everywhere in the terminal and are declared nowhere under that name.
global using DefaultPage = Screens.DefaultPage;
global using ColumnsManagerMode = Screens.DefaultPage;
