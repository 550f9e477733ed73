// Trading.Orders.IInstrument under its name without the namespace.
global using IInstrument = Trading.Orders.IInstrument;
