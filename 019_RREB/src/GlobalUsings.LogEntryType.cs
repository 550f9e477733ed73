// The kind (severity) of a log or event-log line under the name several 018 files give it: it is
// OrderTypes.QuoteField2 (None, Info, Error, Trading, System, Alert, Updater ...).
global using LogEntryType = OrderTypes.QuoteField2;
global using MessageSeverity = OrderTypes.QuoteField2;
