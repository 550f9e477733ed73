/*
 * Application panel for spread flags that turns off detaching, grouping, linking, the instrument
 * header and the toolbar.
 */
namespace OrderEntry
{
    public class SpreadFlags : Panels.ApplicationPanel
    {
        public SpreadFlags() {
            CanBeDetached = false;
            SupportsGrouping = false;
            ShowsInstrumentHeader = false;
            SupportsLinking = false;
            HasToolbar = false;
        }
    }
}
