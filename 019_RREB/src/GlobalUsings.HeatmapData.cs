// One stock of the heatmap (GradationScale's model) under the name the heatmap's info strip (namespace Heatmap) reads it by.
global using HeatmapData = GradationScale.HeatmapData;
