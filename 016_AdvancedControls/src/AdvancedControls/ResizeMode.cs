namespace AdvancedControls
{
    /// <summary>
    /// Fixed is 0 and is therefore the default for uninitialised fields.
    /// </summary>
    public enum ResizeMode
    {
        Fixed,
        
        Resizable,

        // A spinner that takes whole numbers only.
        Int
	}
}
