// The other names of the application context (the last class of the Charting.AppContext line);
// without it System.Windows.Forms.ApplicationContext hides the name.
global using ApplicationContext = Trading.Core.AppContext;
