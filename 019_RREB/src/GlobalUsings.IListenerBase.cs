// The other names of App.Alerts.IListenerBase.
global using IQuoteSubscriber = App.Alerts.IListenerBase;
