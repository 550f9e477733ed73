// Controls2.ScreenNameAttribute under its name, for the files that do not import its namespace.
global using ScreenNameAttribute = Controls2.ScreenNameAttribute;
