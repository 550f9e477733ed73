// Names the plug-in's files give Trading.History.ReloadRequestTracker and that are declared nowhere under that name.
global using ReloadHistoryIdCache = Trading.History.ReloadRequestTracker;
