// How the order entries treat an order parameter when they remember and restore it (the property item's mode).
global using ParamMode = ChartStyles.ParamMode;
