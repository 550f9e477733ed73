// The performance views' data (the items, their report and the drawdown figures): Performance.PerformanceDataProvider;
// the account performance panel names it also PerformanceDataProviderBase.
global using PerformanceDataProvider = Performance.PerformanceDataProvider;
global using PerformanceDataProviderBase = Performance.PerformanceDataProvider;
