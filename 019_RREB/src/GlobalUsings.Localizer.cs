// The other names of Localization.Localizer.
global using Localizer = Localization.Localizer;
global using LanguageManager = Localization.Localizer;
