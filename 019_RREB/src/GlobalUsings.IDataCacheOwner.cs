// The other names of Trading.Orders.IDataCacheOwner.
global using IDataCacheHolder = Trading.Orders.IDataCacheOwner;
