namespace App.Drawing
{
    /// <summary>
    /// The drawings format a price for the screen under the name ToScreen: the session's price
    /// format of the instrument.
    /// </summary>
    public static class UserSessionNames
    {
        extension(global::Charting.UserSession session)
        {
            public string ToScreen(double price, LorbeVik.Cache.Instruments.InstrumentDescription instrument)
            {
                return session.formatPrice(instrument, price);
            }
        }
    }
}
