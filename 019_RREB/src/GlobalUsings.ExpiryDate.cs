// The other names of OrderTypes.ExpiryDate.
global using ExpDateSerieInfo = OrderTypes.ExpiryDate;
global using ExpirationSeriesInfo = OrderTypes.ExpiryDate;
