namespace App.Panels
{
    /// <summary>
    /// The all-prices panel's name for the order book of the series it shows: the book of the series' instrument.
    /// </summary>
    public static class Level2BookNames
    {
        extension(Charting3.ChartHost series)
        {
            public Level2Book OrderBook => new Level2Book(series);
        }
    }
}
