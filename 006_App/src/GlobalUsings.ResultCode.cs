// Names the plug-in's files give Trading.PriceLimits.ResultCode and that are declared nowhere under that name
// (the instrument's price-limit measure; the terminal's own files name it the same way).
global using PriceLimitMeasureOption = Trading.PriceLimits.ResultCode;
