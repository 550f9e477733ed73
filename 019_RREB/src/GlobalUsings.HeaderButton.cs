// the zones of a panel's header are one enum, App.Panels.HeaderButton (the panel base also names it HitZone).
global using HitZone = App.Panels.HeaderButton;
