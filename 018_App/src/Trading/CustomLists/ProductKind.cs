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

        /// <summary>
        /// The kind of the industry lists (CustomListCache.GetCustomListsOfKind); the first kind, as
        /// the order of the kinds in the other rendering of the list store suggests.
        /// </summary>
        Industry = Kind0,
    }
}
