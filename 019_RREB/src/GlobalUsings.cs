// Names that mean one class everywhere in the terminal and are declared nowhere under that name.
