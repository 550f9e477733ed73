namespace BuilderPanels
{
    /// <summary>
    /// How a panel's column header sorts when clicked three times (ascending, descending, back to unsorted); the
    /// back tester's panels sort by the rows' description.
    /// </summary>
    public enum TriStateSorting
    {
        description
    }
}
