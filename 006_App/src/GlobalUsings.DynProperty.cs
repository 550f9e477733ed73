// The property rows the vendor and its emulator hand to the terminal's settings (name, value, type, group):
// the terminal's Charting.DynProperty, which the emulator names from com.TalnoNor.Trading.util.
global using DynProperty = global::Charting.DynProperty;
