// The position as the panels name it: the class the position caches hold.
global using IPosition = OrderTypes.Position2;
