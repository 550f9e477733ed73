// App.Binding.ISettingsPage: a page of the settings form with its own edits (AccountSelection/HotkeyManager is one).
global using ISettingsPage = App.Binding.ISettingsPage;
