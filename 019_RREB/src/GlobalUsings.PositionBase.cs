// The common base of the position and the order (what a row of the positions and orders tables
// holds), as the panels name it, declared nowhere under that name.
global using BaseOrderPosition = OrderTypes.PositionBase;
