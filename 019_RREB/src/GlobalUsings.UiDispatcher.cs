// The heatmap's logo dispatcher (GradationScale.UiDispatcher) under the bare name the heatmap's info strip (namespace
// Heatmap) asks it by.
global using UiDispatcher = GradationScale.UiDispatcher;
