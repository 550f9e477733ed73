// The client API's name of the program's chart panel (App.Panels.AdvancedChartPanel2).
global using ChartPanel = App.Panels.AdvancedChartPanel2;
