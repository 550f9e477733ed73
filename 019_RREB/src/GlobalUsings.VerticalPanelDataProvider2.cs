// the data provider of the vertical (name/value) panels is VerticalPanelProviders.VerticalPanelDataProvider2;
// the panels (App/Panels/AccountDetailsPanel, InstrumentDetailsPanel2 ...) name it without its namespace.
global using VerticalPanelDataProvider2 = VerticalPanelProviders.VerticalPanelDataProvider2;
