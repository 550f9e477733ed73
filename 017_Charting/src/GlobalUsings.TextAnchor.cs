// The corners a rounded outline rounds (AppHost.TextAnchor: TopLeft 1, TopRight 2, BottomLeft 4, BottomRight 8, All);
// the panels and cards name the same flags RoundAngles, RectangleCorners, CornerType and RoundedCorners.
global using RoundAngles = AppHost.TextAnchor;
global using RectangleCorners = AppHost.TextAnchor;
global using CornerType = AppHost.TextAnchor;
global using RoundedCorners = AppHost.TextAnchor;
