namespace Positions;

/// <summary>
/// Whether the depth panel offers mouse trading on its book (the depth table's top strip enables its
/// mouse-trading button only then): not while the terminal is in read-only mode, in which the panel
/// also withholds its trading hotkeys.
/// </summary>
public partial class MarketDepthPanel
{
    public bool mouseTradingButtonVisible
    {
        get { return !com.TalnoNor.Trading.util.Utils.IsReadOnlyMode; }
    }
}
