// Names that mean the chart (Charting.AdvancedChartControl) in the panels and order entry, declared nowhere under that name.
global using IAdvancedChart = Charting.AdvancedChartControl;
