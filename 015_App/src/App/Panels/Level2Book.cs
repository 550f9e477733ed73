namespace App.Panels
{
    /// <summary>
    /// The order book of a bar series' instrument, as the all-prices panel asks it before it looks the instrument up:
    /// the book knows the instrument's security info when the series holds the instrument itself (a series of a
    /// symbol the instrument cache does not know has none).
    /// </summary>
    public class Level2Book
    {
        private readonly Charting3.ChartHost series;

        public Level2Book(Charting3.ChartHost series)
        {
            this.series = series;
        }

        /// <summary>The instrument the book is for, or null when the series holds none.</summary>
        public object GetISecurityInfo()
        {
            return series?.GetInstrument();
        }
    }
}
