namespace GridCellEditors
{
    /// <summary>An editor's event that carries only its sender (the instrument picker's submit / escape / cancel).</summary>
    public delegate void ObjectEventHandler(object sender);
}
