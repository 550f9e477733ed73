// Names that mean one class everywhere in the terminal and are declared nowhere under that name.
// One file a class: GlobalUsings.<Class>.cs holds the names that point at that class.
