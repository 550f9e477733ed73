// Names that mean ProgressStep everywhere in the terminal and are declared nowhere under that name.
global using ProgressStep = StepModels.ProgressStep;
