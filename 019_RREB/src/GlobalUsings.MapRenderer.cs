// The heatmap's map (treemap of the filter's stocks), named bare by the heatmap control and by its hashed namespace by
// the area control.
global using MapRenderer = __nb55de7d91e5a9861e34f6897.MapRenderer;
