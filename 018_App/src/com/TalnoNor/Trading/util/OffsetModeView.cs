using System.Reflection;

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// The default value is Ticks, which is 0.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true)]
    public enum OffsetModeView
    {
        Ticks = 0,
        TicksFractionalForForex = 1,
        Points = 2,
        // The forex pip mode is the fractional-tick mode; Percent: an offset in percent of the price.
        Pips = TicksFractionalForForex,
        // The scalper's names of the tick and point modes.
        UsingTicks = Ticks,
        Point = Points,
        Percent = 3,
        // The depth basket's, saved-orders' and main window's names of the same modes (read from their
        // uses: Tick offsets are multiplied by the point size, Price/DefaultPoints ones divided by it, and
        // FractionInTick/DefaultAbs give the 0.1 step on fractional forex instruments).
        Tick = Ticks,
        Price = Points,
        DefaultPoints = Points,
        FractionInTick = TicksFractionalForForex,
        DefaultAbs = TicksFractionalForForex,
        PiPs = Pips,
        // The spread box's name of the fractional-tick mode (ticks entered to tenths).
        Currency = TicksFractionalForForex,
        // The scalper trading-mode control's name of the tick mode (an offset in price steps).
        Step = Ticks,
        // The offset view of option instruments (their P/L in ticks is shown as a price, in points); a view of
        // its own, which the user's offset setting is compared with.
        View_For_Optionts = 4,
        // Offsets shown against the spread (the idea card's order entry checks for it); no setting here picks it.
        SPREAD = 5,
        // The ladder's moving of an order by quote levels (the Nth tradeable quote) rather than by a fixed offset.
        OffsetOnBQML = 6
    }
}
