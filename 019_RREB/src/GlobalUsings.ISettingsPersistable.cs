// Names that mean ISettingsPersistable everywhere in the terminal and are declared nowhere under that name.
global using ISettingsPersistable = App.Panels.ISettingsPersistable;
