/*
 * Settings record with public fields; the constructor sets Kind to MarketKind.linear and Title and
 * Note to empty strings, not null.
 */
namespace Charting.Settings
{
    public class ItemSettings
    {
        public double Amount;
        public MarketKind Kind;

        public string Title;
        public string Note;
        public ItemSettings()
        {
            Kind = MarketKind.linear;
            Title = "";
            Note = "";
        }
    }
}
