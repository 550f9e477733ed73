// AppPaths.ISettingsGroup: the settings group the settings form edits (PropertiesForm, the heatmap settings).
global using ISettingsGroup = AppPaths.ISettingsGroup;
