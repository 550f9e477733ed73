// Names that mean FormBase everywhere in the terminal and are declared nowhere under that name.
global using FormBase = Docking2.FormBase;
