// Screens.DefaultPage under its name, for the files that do not import its namespace.
global using DefaultPage = Screens.DefaultPage;
