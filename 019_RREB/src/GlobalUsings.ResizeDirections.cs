// a panel's resize directions and its dock mode are one enum, App.Panels.ResizeDirections.
global using PanelDockMode = App.Panels.ResizeDirections;
