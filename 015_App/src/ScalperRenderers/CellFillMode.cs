namespace ScalperRenderers
{
    /// <summary>
    /// How the size column fills a row: with a bar as long as the size, or the whole cell ("full cells bars"). The
    /// control names the two its full and compact view (its compact view is the panel's "full cell bars" item).
    /// </summary>
    internal enum CellFillMode
    {
        Bars,
        FullCells,
        Full = Bars,
        Compact = FullCells
    }
}
