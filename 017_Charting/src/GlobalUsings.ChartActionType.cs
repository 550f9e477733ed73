// The chart's action enum is Charting.ChartActionType (017_Charting/src/Charting/ChartProperty.cs); the chart code
// names it ChartProperty.
global using ChartProperty = Charting.ChartActionType;
