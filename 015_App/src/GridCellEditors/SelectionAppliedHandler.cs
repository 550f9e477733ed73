namespace GridCellEditors
{
    /// <summary>A selection list closed: apply = the user confirmed the selection (else it was dropped).</summary>
    public delegate void SelectionAppliedHandler(object sender, bool apply);
}
