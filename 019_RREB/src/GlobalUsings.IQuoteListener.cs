// Names that mean IQuoteListener everywhere in the terminal and are declared nowhere under that name.
global using IQuoteListener = App.Alerts.IQuoteListener;
