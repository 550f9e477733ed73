// the program's settings document is reached as AppPaths.XmlDocumentFactory (over Charting.SettingsXmlStore);
// most files name it without its namespace.
global using XmlDocumentFactory = AppPaths.XmlDocumentFactory;
