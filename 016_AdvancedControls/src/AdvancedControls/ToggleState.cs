namespace AdvancedControls
{
    /// <summary>
    /// Internal two-position switch; Off is 0 and therefore the default.
    /// </summary>
    internal enum ToggleState
    {
        Off,
        
        On,

        // AdvancedForm's hovered caption button.
        None = Off,
        Close = On
	}
}
