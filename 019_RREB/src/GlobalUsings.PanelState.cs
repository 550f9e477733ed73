// Names that mean PanelState everywhere in the terminal and are declared nowhere under that name.
global using PanelState = FormActivation.PanelState;
