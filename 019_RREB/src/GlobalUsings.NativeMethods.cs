// Names that mean NativeMethods everywhere in the terminal and are declared nowhere under that name.
global using NativeMethods = Interop.NativeMethods;
