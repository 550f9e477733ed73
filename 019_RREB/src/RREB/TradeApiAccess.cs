using System.Runtime.CompilerServices;

// TradeApi.dll builds the script API on the program's script classes and calls their internal
// members (CSharpIndicator.SetIndicatorLine, ScriptContext.GetValue/SetValue, ...).
[assembly: InternalsVisibleTo("TradeApi")]
