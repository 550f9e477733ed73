// The other names of the user's session settings (the last class of the TradeHistory.SessionSettings line).
global using SessionSettings = Session.SessionSettings;
