using System.Runtime.CompilerServices;

// TradeApi.dll builds the script API on the program's script classes and calls their internal
// members (CSharpIndicator.SetIndicatorLine, ScriptContext.GetValue/SetValue, ...).
[assembly: InternalsVisibleTo("TradeApi")]
// The client API (ClientApi.dll, loaded beside the program) reads the program's internal panels and
// formatters (App.Panels.AdvancedChartPanel2, TradeHistory.PriceFormatter); the script agent and the
// launcher are built on the program's internal classes as the terminal is.
[assembly: InternalsVisibleTo("ClientApi")]
[assembly: InternalsVisibleTo("ScriptAgent")]
[assembly: InternalsVisibleTo("Launcher")]
