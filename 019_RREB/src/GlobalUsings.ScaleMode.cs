// The scale a theme bitmap or check box is drawn at is App.Runtime.ScaleMode (Theme.GetBitmap and
// AdvancedCheckBox.DrawCheckBox take it); the node tree and the watchlist name it ImageScale.
global using ImageScale = App.Runtime.ScaleMode;
