namespace Trading.Orders
{
    /// <summary>
    /// Value0 and Value1 are 0 and 1, and Value255 is set explicitly. Values 2 to 254 have no name.
    /// </summary>
    public enum BoolMode
    {
        BoolModeValue0,

        BoolModeValue1,

        BoolModeValue255 = 255,

        // The side of the position a trade was made against, as the trade message gives it.
        False = BoolModeValue0,
        True = BoolModeValue1,
        Undefined = BoolModeValue255
    }
}
