using System.Drawing;

/// <summary>
/// The chart reads and fills Charting.ColorPair under several names: the first colour (the fore,
/// line, positive, bid colour), the second colour (the back, background, negative, ask colour),
/// the title (the first caption) and the subtitle (the second caption).
/// </summary>
public static class ColorPairNames
{
    #region first colour

    public static Color GetFirstColor(this Charting.ColorPair p) { return p.FirstColor; }
    public static Color BidColor(this Charting.ColorPair p) { return p.FirstColor; }

    #endregion

    #region second colour

    public static Color GetSecondColor(this Charting.ColorPair p) { return p.SecondColor; }
    public static Color AskColor(this Charting.ColorPair p) { return p.SecondColor; }

    #endregion

    #region captions and flags

    public static void SetText(this Charting.ColorPair p, string text) { p.Title = text; }
    public static void SetFirstText(this Charting.ColorPair p, string text) { p.Title = text; }
    public static void SetFirstLabel(this Charting.ColorPair p, string text) { p.Title = text; }
    public static void SetBidCaption(this Charting.ColorPair p, string text) { p.Title = text; }
    public static void SetPositiveDescription(this Charting.ColorPair p, string text) { p.Title = text; }
    public static void SetSecondText(this Charting.ColorPair p, string text) { p.Subtitle = text; }
    public static void SetSecondLabel(this Charting.ColorPair p, string text) { p.Subtitle = text; }
    public static void SetAskCaption(this Charting.ColorPair p, string text) { p.Subtitle = text; }
    public static void SetNegativeDescription(this Charting.ColorPair p, string text) { p.Subtitle = text; }
    public static void SetEnabled(this Charting.ColorPair p, bool enabled) { p.IsEnabled = enabled; }

    /// <summary>
    /// The second colour is shown as a check box (on or off) rather than as a colour: the
    /// editor shows it when IsVisible.
    /// </summary>
    public static void SetSecondAsCheckbox(this Charting.ColorPair p, bool checkbox) { p.IsVisible = checkbox; }

    /// <summary>
    /// The bar statistics' rows: a row of an unsigned figure (no positive/negative split) is
    /// edited as one colour; the row passes the inverse of its split flag.
    /// </summary>
    public static void SetHasNegative(this Charting.ColorPair p, bool singleColor) { p.SetSingleColor(singleColor); }

    #endregion
}
