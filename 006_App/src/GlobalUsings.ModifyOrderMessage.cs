// Names the plug-in's files give App.Messages.ModifyOrderMessage and that are declared nowhere under that name.
global using ReplaceOrderRequest = App.Messages.ModifyOrderMessage;
