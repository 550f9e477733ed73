// The other names of Trading.PriceLimits.ResultCode.
global using PriceLimitMeasureOption = Trading.PriceLimits.ResultCode;
