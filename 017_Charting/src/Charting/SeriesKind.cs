namespace Charting
{
    /// <summary>
    /// Which end of a date range a stick (vertical marker) is: its start (Stop: the stick's label
    /// points left) or its end (Take: points right).
    /// </summary>
    public enum SeriesKind
    {
        Stop = 0,
        Take = 1,
        None = 2,
        rigth = Take,
    }
}
