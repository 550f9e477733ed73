// the panel base of the program is App.Panels.ApplicationPanelBase; panels of the newer generation
// still name it by these fragment names. (TradePanel: per-file aliases, as the workspace files have one.)
global using PanelBase = App.Panels.ApplicationPanelBase;
global using ChartPanelBase = App.Panels.ApplicationPanelBase;
global using ApplicationPanel = App.Panels.ApplicationPanelBase;
global using BasePanel = App.Panels.ApplicationPanelBase;
