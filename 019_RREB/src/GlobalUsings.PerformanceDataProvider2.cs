// The account performance panel's data (selected accounts, asset, period): Performance.PerformanceDataProvider2.
global using PerformanceDataProvider2 = Performance.PerformanceDataProvider2;
