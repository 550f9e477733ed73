// The synthetic instrument of several legs as the order types, the order ticket and the trading
// permissions name it (MultiInstrument), declared nowhere under that name.
global using MultiInstrument = Trading.Orders.PortfolioInstrument;
