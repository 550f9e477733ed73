namespace OrderTypes
{
    /// <summary>
    /// How an asset exposure's threshold applies, as the account message sends it; the terminal
    /// keeps the value and names none of them.
    /// </summary>
    public enum SwitchMode
    {
    }
}
