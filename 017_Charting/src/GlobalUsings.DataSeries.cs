// The renderers' name for the computed series they draw (Charting.DataSeries: a list of points by index and level).
global using PointList = Charting.DataSeries;
