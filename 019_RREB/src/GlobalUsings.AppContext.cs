// The application context (Charting.AppContext) under the names the files use without its namespace;
// without them System.AppContext and System.Windows.Forms.ApplicationContext hide the name.
global using AppContext = Charting.AppContext;
global using ApplicationContext = Charting.AppContext;
