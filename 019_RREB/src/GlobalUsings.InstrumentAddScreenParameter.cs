// Names the panels give the symbol-adding popup's parameter (Screens.InstrumentAddScreenParameter), declared nowhere under them.
global using InstrumentAddRequest = Screens.InstrumentAddScreenParameter;
global using InstrumentAddArgs = Screens.InstrumentAddScreenParameter;
