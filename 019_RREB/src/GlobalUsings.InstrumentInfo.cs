// Instrument metadata types under the other names the program gives them.
// Kept apart from GlobalUsings.cs so that these compile (or not) with their own targets.
global using PriceLimitMeasureOption = Trading.PriceLimits.ResultCode;
global using ExpDateSerieInfo = OrderTypes.ExpiryDate;
global using ExpirationSeriesInfo = OrderTypes.ExpiryDate;
global using OptionStrikesData = App.Pricing.StrikeCacheLoader;
global using VolumeHistoryKind = Charting3.VolumeHistoryMode;
