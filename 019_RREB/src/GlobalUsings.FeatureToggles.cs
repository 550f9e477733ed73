// Names that mean FeatureToggles (the terminal's mode and build switches) everywhere in the terminal and are declared nowhere under that name.
global using ModeChecks = FeatureToggles;
