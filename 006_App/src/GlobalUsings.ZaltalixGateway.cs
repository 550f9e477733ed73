// Names the plug-in's files give App.Trading.Gateway.ZaltalixGateway and that are declared nowhere under that name.
global using MessageProcessor2 = App.Trading.Gateway.ZaltalixGateway;
global using SessionLessContext = App.Trading.Gateway.ZaltalixGateway;
