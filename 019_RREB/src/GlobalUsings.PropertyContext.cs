// The settings screen group a property item belongs to.
global using PropertyContext = ChartStyles.PropertyContext;
