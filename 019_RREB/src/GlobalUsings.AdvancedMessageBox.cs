// Names that mean OrderEntry2.AdvancedMessageBox (the program's message box and its static Show... methods)
// everywhere in the terminal and are declared nowhere under that name.
global using MessageBoxHelper = OrderEntry2.AdvancedMessageBox;
// Which button of the message box has the focus (its last parameter): OrderEntry2.MessageBoxOptions.
global using DialogFlags = OrderEntry2.MessageBoxOptions;
// files that import neither OrderEntry2 nor the older OrderEntry name the message box by its short name.
global using AdvancedMessageBox = OrderEntry2.AdvancedMessageBox;
