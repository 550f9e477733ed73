// The heatmap area control names the heatmap's filter (GradationScale.FilterContainer) by the hashed namespace
// __n51fc75d751b1dd0d75256dcb; nothing else is declared under that name.
global using __n51fc75d751b1dd0d75256dcb = GradationScale;
