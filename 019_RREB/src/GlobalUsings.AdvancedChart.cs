// Names that mean the chart (Charting.AdvancedChartControl) in the panels and the client API, declared nowhere under that name.
global using AdvancedChart = Charting.AdvancedChartControl;
