namespace Trading.CustomLists
{
    /// <summary>
    /// Values 0–3 are contiguous, so a cast from an int can be range-checked against Kind3.
    /// </summary>
    public enum ProductKind
    {
        Kind0 = 0,
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
    }
}
