// Localization.Localizer under its name, for the files that do not import its namespace.
global using Localizer = Localization.Localizer;
