// Names the plug-in's files give Charting3.BaseInterval and that are declared nowhere under that name.
global using HistoryItem = Charting3.BaseInterval;
