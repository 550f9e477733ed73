// The user's session settings (TradeHistory.SessionSettings) under the name the files use without its namespace.
global using SessionSettings = TradeHistory.SessionSettings;
