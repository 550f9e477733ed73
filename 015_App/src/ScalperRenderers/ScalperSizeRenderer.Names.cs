namespace ScalperRenderers
{
    /// <summary>
    /// The size column's switches under the names the control sets them by: its view (the fill mode; the panel's
    /// "full cell bars" item) and IsDomVisible (bid and ask bars drawn from opposite edges; the panel's
    /// "antagonistic size bars" item).
    /// </summary>
    internal partial class ScalperSizeRenderer
    {
        public CellFillMode ViewMode
        {
            get { return fillMode; }
            set { fillMode = value; }
        }

        public bool IsDomVisible
        {
            get { return antagonistic; }
            set { antagonistic = value; }
        }
    }
}
