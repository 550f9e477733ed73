// Names the plug-in's files give App.Trading.Gateway.ConnectionSettings and that are declared nowhere under that name.
global using ConnectionParameters = App.Trading.Gateway.ConnectionSettings;
