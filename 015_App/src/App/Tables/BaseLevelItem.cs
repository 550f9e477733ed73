namespace App.Tables
{
    /// <summary>
    /// One row of the level-2 depth grid: the base of the quote level rows and the working-order rows
    /// the market depth panel builds for each side of the book (the grid takes them as one list).
    /// </summary>
    public abstract class BaseLevelItem
    {
    }
}
