// Names that mean the same class in every file of the plug-in and are declared nowhere.
global using MessageProcessor2 = App.Trading.Gateway.ZaltalixGateway;
