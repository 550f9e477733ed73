// Names the plug-in's files give App.Alerts.ConnectionBase and that are declared nowhere under that name.
global using IMessageListener = App.Alerts.ConnectionBase;
