namespace ScalperRenderers
{
    /// <summary>How the size column fills a row: with a bar as long as the size, or the whole cell ("full cells bars").</summary>
    internal enum CellFillMode
    {
        Bars,
        FullCells
    }
}
