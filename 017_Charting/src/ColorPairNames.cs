using System.Drawing;

/// <summary>
/// The chart reads and fills Charting.ColorPair under several names: the first colour (the fore,
/// line, positive, bid colour), the second colour (the back, background, negative, ask colour),
/// the title (the first caption) and the subtitle (the second caption).
/// </summary>
public static class ColorPairNames
{
    #region first colour

    #endregion

    #region second colour

    #endregion

    #region captions and flags

    public static void SetText(this Charting.ColorPair p, string text) { p.Title = text; }
    public static void SetSecondText(this Charting.ColorPair p, string text) { p.Subtitle = text; }
    public static void SetEnabled(this Charting.ColorPair p, bool enabled) { p.IsEnabled = enabled; }

    /// <summary>
    /// The second colour is shown as a check box (on or off) rather than as a colour: the
    /// editor shows it when IsVisible.
    /// </summary>
    public static void SetSecondAsCheckbox(this Charting.ColorPair p, bool checkbox) { p.IsVisible = checkbox; }

    #endregion
}
