// The screen the chart asks its panel to open is Charting.ScreenType (018_App/src/Charting/Enums.cs); the panels
// name it ScreenAction in their ShowScreen(ScreenAction type, Hashtable parameters).
global using ScreenAction = Charting.ScreenType;
