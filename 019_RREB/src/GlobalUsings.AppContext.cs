// The application context (Charting.AppContext) under the name the files use without its namespace;
// without it System.AppContext hides the name.
global using AppContext = Charting.AppContext;
