// the performance items of a strategy run, a back-test in progress or a stored back-test result are the script
// runtime's Indicators.IScriptRuntime (account, report, trades, closed positions, order book, print journal and
// their events; App.Panels.BacktestContext and BuilderPanels.BacktestResult implement it); the builder's panels
// name it IPerformItems.
global using IPerformItems = Indicators.IScriptRuntime;
