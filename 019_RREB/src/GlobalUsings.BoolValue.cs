// BoolValue (a checkable item of the multi-check selectors) is com.TalnoNor.Trading.util.Utils.BoolValue,
// the one the core names; the files reach it by its short name.
global using BoolValue = com.TalnoNor.Trading.util.Utils.BoolValue;
