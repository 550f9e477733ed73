namespace Rendering
{
    /// <summary>
    /// Mixes horizontal and vertical values, so a caller must handle both groups.
    /// </summary>
    public enum MenuAlignment
    {
        Left,
        Center,
        Right,
        Top,
        Bottom,
        Stretch,

        // The parts of MatrixCellControl under the mouse.
        None,
        Cell,
        Separator,
        ApplyButton,
        CancelButton,
        Basket
    }
}
