namespace AccountSelection
{
    /// <summary>
    /// What a bar cell of the grouped grid measures against: a maximum set by hand, the largest value
    /// of the column, or the value of another column of the same row.
    /// </summary>
    public enum BarType
    {
        /// <summary>No measure set: the bar is not scaled.</summary>
        NotSet = -1,
        manual,
        globalmax,
        fromcolumn
    }
}
