namespace Trading.Fractions
{
    /// <summary>
    /// How a bond price is quoted in fractions, as the server sends it with the instrument and the
    /// bond search takes it. Only "none" is named here; other values pass through as numbers.
    /// </summary>
    public enum FractionalSetting
    {
        None = 0
    }
}
