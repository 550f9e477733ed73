// the settings form's hotkeys page (the chart panel asks it whether a hotkey is being typed in).
global using HotkeyManager = AccountSelection.HotkeyManager;
