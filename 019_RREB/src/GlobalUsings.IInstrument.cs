// The other names of Trading.Orders.IInstrument.
global using IInstrument = Trading.Orders.IInstrument;
global using GAIB = Trading.Orders.IInstrument;
global using Instrument = Trading.Orders.IInstrument;
global using Instrument2 = Trading.Orders.IInstrument;
global using TradingInstrument = Trading.Orders.IInstrument;
global using TradeInstrument = Trading.Orders.IInstrument;
global using TradableInstrument = Trading.Orders.IInstrument;
global using InstrumentBase = Trading.Orders.IInstrument;
global using InternalInstrument = Trading.Orders.IInstrument;
global using MarketInstrument = Trading.Orders.IInstrument;
