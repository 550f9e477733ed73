// The other names of Trading.Orders.IInstrument.
global using IInstrument = Trading.Orders.IInstrument;
global using Instrument = Trading.Orders.IInstrument;
