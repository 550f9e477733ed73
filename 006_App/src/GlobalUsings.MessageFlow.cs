// Names the plug-in's files give com.TalnoNor.Trading.util.MessageFlow and that are declared nowhere under that name.
global using MessageKind = com.TalnoNor.Trading.util.MessageFlow;
