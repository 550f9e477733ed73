namespace Resources
{
    /// <summary>
    /// Stands alone in a setting's value list (the field's Items) for "the editor's own default values": a line
    /// style's width list then offers the widths 1 to 10.
    /// </summary>
    public class DefaultValuesMarker
    {
    }
}
