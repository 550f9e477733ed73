// Names the plug-in's files give App.Messages.GroupedOrderMessage and that are declared nowhere under that name.
global using CancelOrderRequest = App.Messages.GroupedOrderMessage;
