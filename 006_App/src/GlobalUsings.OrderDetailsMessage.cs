// Names the plug-in's files give App.Messages.OrderDetailsMessage and that are declared nowhere under that name.
global using ClosePositionRequest = App.Messages.OrderDetailsMessage;
