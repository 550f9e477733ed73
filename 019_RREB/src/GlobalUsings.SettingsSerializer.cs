// Names that mean the settings' JSON reader/writer (018 Serialization) everywhere in the terminal.
global using SettingsSerializer = Serialization.SettingsSerializer;
global using SettingsJson = Serialization.SettingsJson;
