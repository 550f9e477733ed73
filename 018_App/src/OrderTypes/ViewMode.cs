namespace OrderTypes
{
    /// <summary>
    /// Which trades change an asset exposure: those of the general product, those for delivery,
    /// or all.
    /// </summary>
    public enum ViewMode
    {
        General = 0,
        Delivery = 1,
        All = 2
    }
}
