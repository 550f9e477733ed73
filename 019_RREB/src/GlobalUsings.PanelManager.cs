// AccountPerformance.PanelManager: the panel factory, which the panels reach as PanelManager.PanelFactory without importing its namespace.
global using PanelManager = AccountPerformance.PanelManager;
